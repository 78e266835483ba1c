/*
 * A user's MathML solution tagged with the id of its problem.
 */
namespace DaldeNex.ServiceContract
{
    public class UserSolutionDto
    {
        public string MathMl { get; set; }
        public string ProblemId { get; set; }
    }
}
