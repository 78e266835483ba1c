namespace Mathematics.MathEditor.Core.Properties
{
    /// <summary>
    /// Texts of the validators and of the word operations. The words "or" and "and" are the ones
    /// that Operation.OperationFromString reads back.
    /// </summary>
    internal static class Messages
    {
        internal static string Expression_cannot_begin_with_args => "Expression cannot begin with {0}";

        internal static string Expression_cannot_end_with_args => "Expression cannot end with {0}";

        internal static string Input_is_not_completed => "Input is not completed";

        internal static string Log_argument_must_be_specified => "Logarithm argument must be specified";

        internal static string Number_of_open_close_parentheses_do_not_match => "Number of open and close parentheses do not match";

        internal static string Operation_without_arguments => "Operation without arguments";

        internal static string or => "или";

        internal static string and => "и";
    }
}
