/*
 * Lists the editor commands passed to HandleCommand: caret navigation and moves, deletion,
 * insertion of operators and structures, Bracket, and the root commands.
 */
namespace Mathematics.MathEditor.Core
{
    /// <summary>
    /// Possible math editor commands.
    /// </summary>
    public enum MathEditorCommands
    {
        /// <summary>
        /// None comes first, so it is 0 and the default of an unset value.
        /// </summary>
        None,

        /// <summary>
        /// Values are implicit, so inserting or reordering members renumbers every member that
        /// follows.
        /// </summary>
        NavigateLeft,

        NavigateRight,

        MoveLeft,

        MoveRight,

        Delete,

        Backspace,
        
        InsertColon,
        
        OpenParenthesis,

        CloseParenthesis,

        InsertPlus,

        InsertMinus,

        InsertMulti,

        InsertEquality,

        InsertInequalityGreaterThan,

        InsertInequalityGreaterThanOrEqualTo,

        InsertInequalityLessThan,

        InsertInequalityLessThanOrEqualTo,

        InsertSystemOr,

        InsertDivision,

        InsertEmptyFraction,

        InsertSum,

        InsertDiff,

        InsertPower,

        InsertSub,

        InsertSquarePower,

        InsertLog,

        Bracket,

        InsertSystemAnd,

        TakeMathRoot,

        TakeSquareMathRoot,

        NavigateDown,

        NavigateUp,

        NavigateEnd,

        NavigateStart
    }
}
