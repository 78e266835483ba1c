/*
 * Course status stored in a byte: Started is 0, the default, and Passed is 1.
 */
namespace DaldeNex.ServiceContract
{
    public enum CourseStatusesDto : byte
    {
        Started = 0,

        Passed = 1
    }
}
