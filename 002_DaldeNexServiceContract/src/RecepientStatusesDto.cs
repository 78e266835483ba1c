using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public enum RecepientStatusesDto
    {
        /// <summary>
        /// The default 0: the message is not read yet.
        /// </summary>
        [EnumMember]
        Unread = 0,
        [EnumMember]
        Read = 1
    }
}
