/*
 * One solution step: its MathML and its explanation, which through StepSequenceDto can hold
 * further steps.
 */
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class SolutionStepDto
    {
        [DataMember]
        public string MathMl { get; set; }

        [DataMember]
        public StepExplanationDto StepExplanation { get; set; }
    }
}
