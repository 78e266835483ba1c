/*
 * Flags a fraction whose numerator or denominator is itself a LeftParenthesis: it records the
 * parenthesis-mismatch message and paints that part with the highlight brush. A part that passes
 * has its Foreground set back to null, and elements that are not a Fraction are left alone.
 */
using Mathematics.MathEditor.Core.Properties;

namespace Mathematics.MathEditor.Core
{
    public class SingleLeftParenthesisValidator : IMathTreeElementValidator
    {
        #region Variables
        /// <summary>
        /// Read once from Defaults when the validator instance is created.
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
                if (fraction.Numerator is LeftParenthesis)
                {
                    validation.MarkInvalid(Messages.Number_of_open_close_parentheses_do_not_match);
                    fraction.Numerator.Foreground = _highlightBrush;
                }
                else
                {
                    // This reset also runs when another validator highlighted the same part, so
                    // the order in which validators run decides which Foreground remains.
                    fraction.Numerator.Foreground = null;
                }

                if (fraction.Denominator is LeftParenthesis)
                {
                    validation.MarkInvalid(Messages.Number_of_open_close_parentheses_do_not_match);
                    fraction.Denominator.Foreground = _highlightBrush;
                }
                else
                {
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
