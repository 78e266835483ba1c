/*
 * Maps font styles between the math editor and Android in both directions. Only Italic carries
 * over, and any other value, including Android bold styles, becomes Normal.
 */
using Android.Graphics;
using MathEditor = Mathematics.MathEditor;

namespace DaldeNex.MathPad.Droid
{
    static class FontStyleConverter
    {
        public static TypefaceStyle ToTypefaceStyle(MathEditor.Core.FontStyle fontStyle)
        {
            if (fontStyle == MathEditor.Core.FontStyle.Italic)
                return TypefaceStyle.Italic;
            else
                return TypefaceStyle.Normal;
        }

        public static MathEditor.Core.FontStyle FromTypefaceStyle(TypefaceStyle typefaceStyle)
        {
            if (typefaceStyle == TypefaceStyle.Italic)
                return MathEditor.Core.FontStyle.Italic;
            else
                return MathEditor.Core.FontStyle.Normal;
        }
    }
}
