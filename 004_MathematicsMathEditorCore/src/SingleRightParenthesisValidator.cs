/*
 * Mirrors the left-parenthesis check for a RightParenthesis standing alone as a fraction's
 * numerator or denominator: it records the mismatch message and highlights that part. A part that
 * passes gets a null Foreground, and an element that is not a Fraction is ignored.
 */
using Mathematics.MathEditor.Core.Properties;

namespace Mathematics.MathEditor.Core
{
    public class SingleRightParenthesisValidator : IMathTreeElementValidator
    {
        #region Variables
        /// <summary>
        /// Taken from Defaults once per validator instance.
        /// </summary>
        private readonly Brush _highlightBrush = Defaults.HightlightInvalidBracketBrush;
        #endregion

        #region Events
        #endregion

        #region Interface implementation
        #region IMathTreeElementValidator
        public void Validate(IMathTreeElement element, MathTreeElementValidation validation)
        {
            var fraction = element as Fraction;
            if (fraction != null)
            {
                if (fraction.Numerator is RightParenthesis)
                {
                    validation.MarkInvalid(Messages.Number_of_open_close_parentheses_do_not_match);
                    fraction.Numerator.Foreground = _highlightBrush;
                }
                else
                {
                    fraction.Numerator.Foreground = null;
                }

                if (fraction.Denominator is RightParenthesis)
                {
                    validation.MarkInvalid(Messages.Number_of_open_close_parentheses_do_not_match);
                    fraction.Denominator.Foreground = _highlightBrush;
                }
                else
                {
                    // Clearing here can undo a highlight the left-parenthesis validator just set,
                    // so the last validator to run decides the part's Foreground.
                    fraction.Denominator.Foreground = null;
                }
            }
        }
        #endregion
        #endregion

        #region Methods
        #endregion

        #region Event handlers
        #endregion
    }
}
