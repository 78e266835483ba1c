/*
 * Draws a childless element as a horizontal line whose thickness is its height less the vertical
 * margins, and refuses typed text. Measure adds the one-unit top and bottom margins to whatever
 * Size already holds. The width and bar height therefore come from the Size set on the element
 * before measuring.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public class Line : MathTreeElement
    {
        public Line()
        {
            Margin = new Thickness(0, 1, 0, 1);
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.VeryLow;  }
        }

        public override bool IsFilled
        {
            get { return true; }
        }

        public override void Measure(CallContext callContext)
        {
            // Example: a Size of (30, 1) becomes (30, 3) with MiddleLine 1.5. Draw then uses a pen
            // 3 - 1 - 1 = 1 thick, running from x + 0 to x + 30 at y + 1.
            Size = new Size(Size.Width + Margin.Left + Margin.Right, Size.Height + Margin.Top + Margin.Bottom);
            MiddleLine = Size.Height/2;

        }
        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            // calculate
            var pen = new Pen(Foreground, Size.Height - Margin.Top - Margin.Bottom);
            var left = new Point(location.X, location.Y);
            left.Offset(XOffset + Margin.Left, YOffset + Margin.Top);
            var right = new Point(location.X, location.Y);
            right.Offset(XOffset + (Size.Width - Margin.Left - Margin.Right), YOffset + Margin.Top);
            dc.DrawLine(pen, left, right);
        }
        public override IMathTreeElement Copy()
        {
            return new Line();
        }

        public override IXmlElement SaveMathML()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning False means typed text is never inserted at this element.
        /// </summary>
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            return CommandResult.False;
        }

        public override List<IMathTreeElement> GetElements()
        {
            return new List<IMathTreeElement> { this };
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitLine(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            
        }
    }
}
