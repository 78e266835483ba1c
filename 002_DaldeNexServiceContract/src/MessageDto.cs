/*
 * A chat message with a Guid id, body text, creation time and author, all members serialized as a
 * data contract.
 */
using System;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class MessageDto
    {
        [DataMember]
        public Guid MessageId { get; set; }

        [DataMember]
        public String Body { get; set; }

        [DataMember]
        public DateTime CreatedDateTime { get; set; }

        [DataMember]
        public String CreatedBy { get; set; }
    }
}
