/*
 * Pairs a problem type string with a difficulty level, the enum that the using directive brings
 * in.
 */
using Mathematics.Knowledges;

namespace DaldeNex.ServiceContract
{
    public class MathProblemTypeConfigDto
    {
        public string Type { get; set; }

        public DifficultyLevelsDto Level { get; set; }
    }
}
