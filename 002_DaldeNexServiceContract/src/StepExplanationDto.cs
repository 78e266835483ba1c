/*
 * Explains a step through obsolete MathML strings, nested step sequences or a document XML string;
 * only the last two are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DaldeNex.ServiceContract
{
    [DataContract]
    public class StepExplanationDto
    {
        [Obsolete]
        public IEnumerable<String> MathMls { get; set; }

        [DataMember]
        public IEnumerable<StepSequenceDto> Sequences { get; set; }

        [DataMember]
        public String DocXml { get; set; }

        public Boolean IsSupported()
        {
            // True when any source has content, meaning a nonempty list or a non-null, nonempty
            // DocXml; otherwise false.
            return
                (this.MathMls != null && this.MathMls.Any()) ||
                (!String.IsNullOrEmpty(this.DocXml)) ||
                (this.Sequences != null && this.Sequences.Any());
        }
    }
}
