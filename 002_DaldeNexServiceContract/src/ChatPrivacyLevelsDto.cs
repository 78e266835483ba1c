/*
 * Two privacy levels for a chat; Public is 0, the default value.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public enum ChatPrivacyLevelsDto
    {
        [EnumMember]
        Public = 0,

        [EnumMember]
        Private = 1
    }
}
