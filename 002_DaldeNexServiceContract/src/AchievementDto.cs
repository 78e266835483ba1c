/*
 * Carries one count, SolvedProblems, as a plain data object with no logic.
 */
namespace DaldeNex.ServiceContract
{
    public class AchievementDto
    {
        public int SolvedProblems { get; set; }
    }
}
