/*
 * A rectangle stored as its top-left corner plus width and height, built from numbers or from a
 * Point and a Size; Contains tests a point against all four edges.
 */
namespace Mathematics.MathEditor.Core
{
    public struct Rect
    {
        public static readonly Rect Empty = new Rect();

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Top => Y;

        public bool Contains(Point point)
        {
            // Edges count as inside: with X 0 and Width 10, a point at X 10 is contained.
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }
    }
}
