using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public enum RecepientStatusesDto
    {
        /// <summary>
        /// Starts at 1, so the default 0 is not a named status.
        /// </summary>
        [EnumMember]
        Read = 1
    }
}
