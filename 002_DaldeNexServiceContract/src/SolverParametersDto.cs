/*
 * Input for a solve request: MathML, a client token and an action code.
 */
namespace DaldeNex.ServiceContract
{
    public class SolverParametersDto
    {
        public string MathMl { get; set; }

        public string ClientToken { get; set; }

        public string ActionCode { get; set; }
    }
}
