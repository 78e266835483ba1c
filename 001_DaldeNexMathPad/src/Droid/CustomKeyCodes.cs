/*
 * Explicit integer key codes: fourteen values from 100001 and five from 200000.
 */
namespace DaldeNex.MathPad.Droid
{
    enum CustomKeyCodes
    {
        MixedFraction = 100001,
        Power = 100002,
        SquareMathRoot = 100003,
        Greater = 100004,
        Less = 100005,
        GreaterOrEqual = 100006,
        LessOrEqual = 100007,
        SquarePower = 100008,
        Log = 100009,
        MathRoot = 100010,
        Sub = 100011,
        Pi = 100012,
        InfinitySign = 100013,
        Factorial = 100014,
        /// <summary>
        /// Starting this group at 200000 keeps its codes apart from the 1000xx range above.
        /// </summary>
        Help = 200000,
        ChangeKeyboardLayout = 200001,
        HideKeyboad = 200002,
        ShowKeyboad = 200003,
        ShowExamples = 200004
    }
}
