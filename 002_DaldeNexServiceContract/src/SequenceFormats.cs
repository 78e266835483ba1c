/*
 * Equality or Equivalence format of a step sequence; values start at 1, leaving 0 unnamed.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public enum SequenceFormats
    {
        [EnumMember]
        Equality = 1,

        [EnumMember]
        Equivalence = 2
    }
}
