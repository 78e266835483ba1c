/*
 * Width and height in drawing units, paired with a Point to build a Rect.
 */
namespace Mathematics.MathEditor.Core
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
