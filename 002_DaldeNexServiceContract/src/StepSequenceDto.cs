/*
 * Groups steps under one format; Format is nullable, so null leaves the sequence's format unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class StepSequenceDto
    {
        [DataMember]
        public IEnumerable<SolutionStepDto> Steps { get; set; }

        [DataMember]
        public SequenceFormats? Format { get; set; }
    }
}
