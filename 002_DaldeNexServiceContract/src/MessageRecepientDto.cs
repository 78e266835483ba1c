using System;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class MessageRecepientDto
    {
        [DataMember]
        public Guid MessageId { get; set; }
        [DataMember]
        public String UserLogin { get; set; }

        /// <summary>
        /// Unread (the default 0) until the recipient reads the message.
        /// </summary>
        [DataMember]
        public RecepientStatusesDto Status { get; set; }
    }
}
