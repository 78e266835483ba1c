/*
 * Solver output: steps, alternative results and actions, the solution format, a status and a
 * request id. The obsolete MathMl property has no DataMember, so data-contract serialization
 * leaves it out. SolutionFormat is nullable, so null means no format was set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class SolverResultDto
    {
        [Obsolete]
        public string MathMl { get; set; }

        [DataMember]
        public IEnumerable<SolutionStepDto> Steps { get; set; }

        [DataMember]
        public IEnumerable<AlternativeSolverResultDto> AlternativeResults { get; set; }

        [DataMember]
        public SolutionFormats? SolutionFormat { get; set; }

        [DataMember]
        public SolverResultStatusesDto Status { get; set; }

        [DataMember]
        public SolverActionDto Action { get; set; }

        [DataMember]
        public IEnumerable<SolverActionDto> AlternativeActions { get; set; }

        [DataMember]
        public string RequestId { get; set; }
    }
}
