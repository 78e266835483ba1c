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
        /// Read is the only member; the default value 0 has no name.
        /// </summary>
        [DataMember]
        public RecepientStatusesDto Status { get; set; }
    }
}
