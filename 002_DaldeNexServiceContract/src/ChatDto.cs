/*
 * Describes a chat for data-contract serialization, where only DataMember-marked members are sent;
 * all five members here are marked, including the privacy level.
 */
using System;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class ChatDto
    {
        [DataMember]
        public String ChatId { get; set; }

        [DataMember]
        public DateTime CreatedDateTime { get; set; }

        [DataMember]
        public String CreatedBy { get; set; }

        [DataMember]
        public ChatPrivacyLevelsDto PrivacyLevel { get; set; }

        [DataMember]
        public String Header { get; set; }
    }
}
