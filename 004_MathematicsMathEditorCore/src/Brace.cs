/*
 * Draws a vertical curly brace as a leaf of the math tree that has no children, accepts no text
 * input and counts as filled at the lowest edit priority. Draw moves the drawing point right by
 * the width of one curled end and passes the current Size to DrawBrace, which builds the shape
 * from four arcs and two straight lines.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public class Brace : MathTreeElement
    {
        /// <summary>
        /// Size of each curl: the width is how far the top and bottom ends curl right of the spine
        /// and how far the central point juts left of it; the height is the vertical span of each
        /// curl.
        /// </summary>
        private readonly Size _endsSize;

        public Brace()
        {
            _endsSize = new Size(3, 8);
        }

        public override EditPriorities EditPriority
        {
            get
            {
                return EditPriorities.VeryLow;
            }
        }

        public override bool IsFilled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Size is not computed here, so the brace is drawn with whatever Size and offsets it
        /// already holds.
        /// </summary>
        public override void Measure(CallContext callContext)
        {
            //Do nothing
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            Point p = new Point(location.X, location.Y);
            // The added width keeps the central point, which sits one curl width left of the
            // spine, inside the element's left edge.
            p.Offset(XOffset + _endsSize.Width, YOffset);
            DrawBrace(dc, Size, p, Foreground);
        }

        public override IMathTreeElement Copy()
        {
            return new Brace();
        }

        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            return CommandResult.False;
        }

        /// <summary>
        /// Only the brace itself is listed, since it has no children.
        /// </summary>
        public override List<IMathTreeElement> GetElements()
        {
            return new List<IMathTreeElement>
            {
                this
            };
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitBrace(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {

        }

        /// <summary>
        /// For a height of 40 with the spine at x and top at y, the straight parts run from y+8 to
        /// y+16 and from y+24 to y+32. The ends curl out to (x+3, y) and (x+3, y+40), and both
        /// middle arcs meet at the point (x-3, y+20).
        /// </summary>
        private void DrawBrace(IDrawingContext dc, Size size, Point point, Brush brush)
        {
            Pen p = new Pen(brush, 1.0);
            double cX = point.X;
            Point topPoint = new Point(cX, point.Y + _endsSize.Height);
            Point middlePoint = new Point(cX, point.Y + size.Height/2);
            Point bottomPoint = new Point(cX, point.Y + size.Height - _endsSize.Height);
            Point topMiddlePoint = new Point(middlePoint.X, middlePoint.Y - _endsSize.Height/2);
            Point bottomMiddlePoint = new Point(middlePoint.X, middlePoint.Y + _endsSize.Height/2);
            Point middlePointArm = new Point(topMiddlePoint.X - _endsSize.Width, topMiddlePoint.Y + _endsSize.Height/2);
            dc.DrawArc(null, p, 
                            topPoint, 
                            new Point(topPoint.X + _endsSize.Width, topPoint.Y - _endsSize.Height), 
                            _endsSize, SweepDirection.Clockwise);
            dc.DrawArc(null, p, 
                            bottomPoint, 
                            new Point(bottomPoint.X + _endsSize.Width, bottomPoint.Y + _endsSize.Height), 
                            _endsSize, SweepDirection.Counterclockwise);
            dc.DrawArc(null, p,
                            topMiddlePoint,
                            middlePointArm,
                            _endsSize, SweepDirection.Clockwise);
            dc.DrawArc(null, p,
                            bottomMiddlePoint,
                            middlePointArm,
                            _endsSize, SweepDirection.Counterclockwise);
            dc.DrawLine(p, topPoint, topMiddlePoint);
            dc.DrawLine(p, bottomMiddlePoint, bottomPoint);
        }

        public override IXmlElement SaveMathML()
        {
            throw new NotImplementedException();
        }

    }
}
