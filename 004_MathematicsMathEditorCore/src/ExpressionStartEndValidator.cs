/*
 * Checks that a top-level expression does not open with a right parenthesis or close with an
 * operation or a left parenthesis. Validate returns at once for any element that has a parent or
 * is not a Row. Otherwise it passes the row's first and last children to the two checks. Each
 * check records a formatted message on the shared validation result and paints a failing child
 * with the invalid-operation brush. A child that passes has its foreground reset to null, so an
 * earlier highlight disappears once the input is corrected.
 */
namespace Mathematics.MathEditor.Core
{
    using System.Linq;

    using Mathematics.MathEditor.Core.Properties;

    /// <summary>
    /// Expression start/end validator.
    /// Makes sure that user did not typed something like
    /// ")5+x(" in main expression
    /// </summary>
    public class ExpressionStartEndValidator : IMathTreeElementValidator
    {
        private readonly Brush _highlightBrush = Defaults.HightlightInvalidOperationBrush;

        public void Validate(IMathTreeElement element, MathTreeElementValidation validation)
        {
            if (element.Parent != null)
            {
                // check only top level expressions
                return;
            }

            // Non-Row roots are skipped, and an empty row has neither a first nor a last child, so
            // nothing is checked.
            var expression = element as Row;
            if (expression != null)
            {
                var firstChild = expression.Elements.FirstOrDefault();
                if (firstChild != null)
                {
                    ValidateFirstElement(firstChild, validation);
                }

                var lastChild = expression.Elements.LastOrDefault();
                if (lastChild != null)
                {
                    ValidateLastElement(lastChild, validation);
                }
            }
        }

        private void ValidateFirstElement(IMathTreeElement element, MathTreeElementValidation validation)
        {
            var isInvalid = false;
            string message = null;
            // Only a right parenthesis is rejected at the start; any other first child passes and
            // is cleared.
            if (element is RightParenthesis)
            {
                isInvalid = true;
                message = string.Format(Messages.Expression_cannot_begin_with_args, ")");
            }

            if (isInvalid)
            {
                validation.MarkInvalid(message);
                element.Foreground = _highlightBrush;
            }
            else
            {
                element.Foreground = null;
            }
        }

        private void ValidateLastElement(IMathTreeElement element, MathTreeElementValidation validation)
        {
            var isInvalid = false;
            string message = null;
            if (element is Operation)
            {
                isInvalid = true;
                // The operation element itself is passed to string.Format, so its ToString text
                // appears in the message.
                message = string.Format(Messages.Expression_cannot_end_with_args, element);
            }

            if (element is LeftParenthesis)
            {
                isInvalid = true;
                message = string.Format(Messages.Expression_cannot_end_with_args, "(");
            }

            if (isInvalid)
            {
                validation.MarkInvalid(message);
                element.Foreground = _highlightBrush;
            }
            else if (element != ((Row)element.Parent).Elements.First())
            {
                // A single element was checked as the first one too; its highlight stays.
                element.Foreground = null;
            }
        }
    }
}
