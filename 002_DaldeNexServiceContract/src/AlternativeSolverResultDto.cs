/*
 * A named alternative solver result carrying its MathML, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class AlternativeSolverResultDto
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string MathMl { get; set; }
    }
}
