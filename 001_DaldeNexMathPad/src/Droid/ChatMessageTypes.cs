/*
 * Thirteen named message kinds, numbered from zero in declaration order.
 */
namespace DaldeNex.MathPad.Droid
{
    public enum ChatMessageTypes
    {
        Neutral,
        Success,
        Positive,
        Solution,
        Warning,
        Error,
        CriticalError,
        Pity,
        Info,
        Busy,
        Help,
        Ad,
        Plot
    }
}
