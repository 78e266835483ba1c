/*
 * Reports a solving outcome as a severity-coded message, optional solution MathML and several
 * flags. The three Set methods write the type code and the message together, so the two stay in
 * step, and HasErrors and HasSolution read them back. Under data-contract serialization only
 * DataMember-marked members travel, so AskQuestionAlert and the two computed properties stay
 * local.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class SolutionDto
    {
        [DataMember]
        public int MessageType { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string SolutionMathML { get; set; }

        public bool HasErrors => this.MessageType == (int)MessageTypesDto.Error;
        /// <summary>
        /// Null and empty MathML both count as no solution.
        /// </summary>
        public bool HasSolution => !string.IsNullOrEmpty(this.SolutionMathML);

        public void SetComment(string message)
        {
            this.MessageType = (int)MessageTypesDto.Comment;
            this.Message = message;
        }

        public void SetError(string message)
        {
            this.MessageType = (int)MessageTypesDto.Error;
            this.Message = message;
        }

        public void SetWarning(string message)
        {
            this.MessageType = (int)MessageTypesDto.Warning;
            this.Message = message;
        }

        public bool AskQuestionAlert { get; set; }

        [DataMember]
        public bool DemoProblemsOnly { get; set; }

        [DataMember]
        public bool SolveLimitExceeded { get; set; }

        [DataMember]
        public bool SurveyAvailable { get; set; }

        [DataMember]
        public Dictionary<string, string> Details { get; set; }
    }
}
