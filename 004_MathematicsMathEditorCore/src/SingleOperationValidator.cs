/*
 * For a Fraction, reports a numerator or denominator that is nothing but an Operation as an
 * operation without arguments and paints that part with the invalid-bracket brush, otherwise
 * clearing its foreground. The two parts are checked independently. If both fail, the shared
 * result stores the message only once, since its messages are kept in a set.
 */
namespace Mathematics.MathEditor.Core
{
    using Properties;

    public class SingleOperationValidator : IMathTreeElementValidator
    {
        public void Validate(IMathTreeElement element, MathTreeElementValidation validation)
        {
            Fraction fraction;
            if ((fraction = element as Fraction) != null)
            {
                if (fraction.Numerator is Operation)
                {
                    validation.MarkInvalid(Messages.Operation_without_arguments);
                    fraction.Numerator.Foreground = _highlightBrush;
                }
                else
                {
                    fraction.Numerator.Foreground = null;
                }

                if (fraction.Denominator is Operation)
                {
                    validation.MarkInvalid(Messages.Operation_without_arguments);
                    fraction.Denominator.Foreground = _highlightBrush;
                }
                else
                {
                    fraction.Denominator.Foreground = null;
                }
            }
        }

        private readonly Brush _highlightBrush = Defaults.HightlightInvalidBracketBrush;
    }
}
