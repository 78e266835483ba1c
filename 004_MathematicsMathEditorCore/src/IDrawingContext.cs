/*
 * Abstracts the surface that elements paint onto with pens and brushes; DrawText also reports the
 * size of the text it drew.
 */
namespace Mathematics.MathEditor.Core
{
    public interface IDrawingContext
    {
        void DrawArc(Brush brush, Pen pen, Point start, Point end, Size elementSize, SweepDirection direction);

        Size DrawText(string text, Point point, FontFamily fontFamily, FontStyle fontStyle, double fontSize, Brush brush);

        void DrawLine(Pen pen, Point point0, Point point1);

        void DrawRectangle(Brush brush, Pen pen, Rect rect);
    }
}
