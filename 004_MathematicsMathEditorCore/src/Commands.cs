/*
 * Gathers the operator and bracket symbols as single-character string constants, so code that
 * compares or inserts a symbol shares one spelling of it.
 */
namespace Mathematics.MathEditor.Core
{
    public static class Commands
    {
        public const string Multiplication = "*";

        public const string LessThen = "<";

        public const string GraterThen = ">";

        public const string Colon = ":";

        public const string Slash = @"/";

        public const string Plus = "+";

        public const string Minus = "-";

        public const string Power = "^";

        public const string Equality = "=";

        public const string LeftParenthesis = "(";

        public const string RightParenthesis = ")";
    }
}
