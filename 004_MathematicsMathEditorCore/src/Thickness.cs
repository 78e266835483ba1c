namespace Mathematics.MathEditor.Core
{
    /// <summary>
    /// Margins around an element; a class, so an element may have none (null).
    /// </summary>
    public class Thickness
    {
        public Thickness()
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }
}
