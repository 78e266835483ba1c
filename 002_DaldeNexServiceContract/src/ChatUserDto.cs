/*
 * Links a user login to a chat by Guid keys, serialized as a data contract with all three members
 * marked.
 */
using System;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class ChatUserDto
    {
        [DataMember]
        public Guid ChatUserId { get; set; }

        [DataMember]
        public Guid ChatId { get; set; }

        [DataMember]
        public String UserLogin { get; set; }
    }
}
