/*
 * Message severity codes; SolutionDto stores them as int in MessageType and compares against
 * Error.
 */
namespace DaldeNex.ServiceContract
{
    public enum MessageTypesDto
    {
        Comment = 0,
        Warning = 1,
        Error = 2
    }
}
