/*
 * Describes a problem type: its key, display name, expected solution format and the type keys that
 * may follow it.
 */
using Mathematics.Knowledges;
using System.Collections.Generic;

namespace DaldeNex.ServiceContract
{
    public class MathProblemTypeDto
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public SolutionFormats SolutionFormat { get; set; }

        public IEnumerable<string> NextProblemTypes { get; set; }
    }
}
