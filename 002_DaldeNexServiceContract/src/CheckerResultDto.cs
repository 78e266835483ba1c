/*
 * Holds boolean verdicts on a checked solution and a suggested problem type with difficulty level,
 * with no data-contract attributes.
 */
namespace DaldeNex.ServiceContract
{
    public class CheckerResultDto
    {
        public bool Correct { get; set; }

        public bool KeepSolving { get; set; }

        public bool UselessSolution { get; set; }

        public bool MatchesRecommendedSolution { get; set; }

        public MathProblemTypeConfigDto SuggestedMathProblemTypeConfig { get; set; }
    }
}
