/*
 * Summarizes a chat by its id, an unread count and a list of recent MessageDto items, all
 * serialized as a data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class UserChatInfoDto
    {
        [DataMember]
        public string ChatId { get; set; }

        [DataMember]
        public int UnreadCount { get; set; }

        [DataMember]
        public IEnumerable<MessageDto> LastMessages { get; set; }
    }
}
