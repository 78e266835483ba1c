/*
 * Pairs a MathML string with a flag telling whether it is an answer.
 */
namespace DaldeNex.ServiceContract
{
    public class MathHelpDto
    {
        public string MathMl { get; set; }

        public bool IsAnswer { get; set; }
    }
}
