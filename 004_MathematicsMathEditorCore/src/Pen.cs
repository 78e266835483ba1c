/*
 * Brush, stroke thickness and dash style for drawing lines; DashStyle keeps its default until set.
 */
namespace Mathematics.MathEditor.Core
{
    public class Pen
    {
        public Pen(Brush brush, double thickness)
        {
            Brush = brush;
            Thickness = thickness;
        }

        public Brush Brush { get; set; }

        public double Thickness { get; set; }

        public DashStyles DashStyle { get; set; }
    }
}
