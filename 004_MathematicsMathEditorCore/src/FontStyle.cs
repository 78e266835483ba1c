/*
 * Selects upright or italic text when drawing or measuring.
 */
namespace Mathematics.MathEditor.Core
{
    public enum FontStyle
    {
        Normal,

        Italic,
    }
}
