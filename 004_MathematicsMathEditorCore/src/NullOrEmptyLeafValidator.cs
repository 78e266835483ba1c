/*
 * Flags every Leaf whose value is null or empty as incomplete input and paints its background with
 * the empty-leaf brush, clearing the background once the leaf has a value; elements that are not
 * leaves are left untouched.
 */
namespace Mathematics.MathEditor.Core
{
    using Mathematics.MathEditor.Core.Properties;

    public class NullOrEmptyLeafValidator : IMathTreeElementValidator
    {
        private readonly Brush _highlightBrush = Defaults.HightlightEmptyLeafBrush;

        public void Validate(IMathTreeElement element, MathTreeElementValidation validation)
        {
            Leaf leaf;
            if ((leaf = element as Leaf) != null)
            {
                if (string.IsNullOrEmpty(leaf.Value))
                {
                    validation.MarkInvalid(Messages.Input_is_not_completed);
                    leaf.Background = _highlightBrush;
                }
                else
                {
                    leaf.Background = null;
                }
            }
        }
    }
}
