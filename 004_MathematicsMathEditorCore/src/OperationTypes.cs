/*
 * Gives each operation kind a fixed numeric code, grouped in steps of ten with gaps between the
 * groups.
 */
namespace Mathematics.MathEditor.Core
{
    /// <summary>
    /// All supported operations.
    /// </summary>
    public enum OperationTypes
    {
        None,

        // Mathematics operation

        Plus = 10,

        Minus = 20,

        /// <summary>
        /// Dot, Star and TimesSign share the thirties as 30, 31 and 32.
        /// </summary>
        Dot = 30,

        Star = 31,

        TimesSign = 32,

        // Logical operation

        Impication = 40,

        Equivalence = 50,

        // Others operation

        Equality = 60,

        Inequality = 70,

        LessThan = 80,

        LessThanOrEqualTo = 90,

        GreaterThan = 100,

        GreaterThanOrEqualTo = 110,

        Or = 120,

        And = 130,

        Division = 140,

        ElementOf = 150,

        /// <summary>
        /// Custom and Undefined sit far above the regular codes, at 998 and 999.
        /// </summary>
        Custom = 998,

        Undefined = 999
    }
}
