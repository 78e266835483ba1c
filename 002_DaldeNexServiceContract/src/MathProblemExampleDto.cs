/*
 * A problem type string paired with an example in MathML.
 */
namespace DaldeNex.ServiceContract
{
    public class MathProblemExampleDto
    {
        public string Type { get; set; }

        public string MathMl { get; set; }
    }
}
