/*
 * Two avatar strings, a small and a full one, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class UserSettingsDto
    {
        [DataMember]
        public string AvatarMini { get; set; }

        [DataMember]
        public string Avatar { get; set; }
    }
}
