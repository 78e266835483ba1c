/*
 * Measures text so that elements can be sized without drawing them.
 */
namespace Mathematics.MathEditor.Core
{
    public interface IMeasuringContext
    {
        TextSize GetTextSize(string text, FontFamily fontFamily, FontStyle fontStyle, double fontSize);
    }
}
