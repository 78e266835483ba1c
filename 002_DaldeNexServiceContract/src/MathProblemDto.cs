/*
 * A problem id paired with its MathML markup, as plain data.
 */
namespace DaldeNex.ServiceContract
{
    public class MathProblemDto
    {
        public string ProblemId { get; set; }

        public string MathMl { get; set; }
    }
}
