/*
 * Receives callbacks around drawing; the two Changing methods take a computed size or middle line
 * and return a value of the same kind.
 */
namespace Mathematics.MathEditor.Core
{
    public interface IMathTreeBuilderListener
    {
        void DrawStart();

        void DrawEnd();

        Size ChangingSize(IMathTreeElement mathTreeElement, Size size);

        double ChangingMiddleLine(MathTreeElement mathTreeElement, double middleLine);

        void DrawingElement(MathTreeElement mathTreeElement, Point location, IDrawingContext drawingContext);
    }
}
