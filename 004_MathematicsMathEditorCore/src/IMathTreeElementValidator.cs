/*
 * Checks one rule on an element and records any failure on validation.
 */
namespace Mathematics.MathEditor.Core
{
    public interface IMathTreeElementValidator
    {
        void Validate(IMathTreeElement element, MathTreeElementValidation validation);
    }
}
