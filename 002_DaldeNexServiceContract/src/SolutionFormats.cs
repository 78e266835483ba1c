/*
 * Equality or Equivalence solution format; values start at 1, leaving 0 unnamed.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public enum SolutionFormats
    {
        [EnumMember]
        Equality = 1,

        [EnumMember]
        Equivalence = 2
    }
}
