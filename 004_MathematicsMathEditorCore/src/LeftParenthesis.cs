/*
 * Represents an opening parenthesis that sizes itself to the content it opens and draws itself as
 * a single arc. Measure looks at the parent. In a Row it takes its height from a following
 * sibling; in a Fenced parent it takes the height of the Fenced element. The width comes from the
 * CallContext callback or a default. Backspace just after it or Delete just before it reports it
 * deleted, and other commands go to the base class. FindRightParenthesis walks the same Row to
 * locate the matching closer.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public class LeftParenthesis : MathTreeElement
    {
        public LeftParenthesis()
        {
            // Only the horizontal margins are non-zero. Measure adds 1 + 3 to the glyph width, and
            // Draw subtracts the left one again when placing the arc.
            Margin = new Thickness(1, 0, 3, 0);
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.VeryLow; }
        }

        /// <summary>
        /// A parenthesis has no child slot: it returns only itself from GetElements and walks
        /// nothing. So it never counts as an unfilled place.
        /// </summary>
        public override bool IsFilled
        {
            get { return true; }
        }

        public override void Measure(CallContext callContext)
        {
            double baseline;
            // measure height from Row or Fenced we are in
            var row = Parent as Row;
            IMathTreeElement contentElement = null;
            if (row != null)
            {
                // Scans right from this parenthesis and takes the first element that is not itself
                // a parenthesis, so "((x" sizes both openers from x. If nothing follows, the element
                // stays null and the height of a "(" glyph is used instead.
                for (var i = row.Elements.IndexOf(this) + 1; i < row.Elements.Count; ++i)
                {
                    var element = row.Elements[i];
                    if (element is LeftParenthesis || element is RightParenthesis)
                    {
                        continue;
                    }
                    contentElement = element;
                    break;
                }
            }
            // This is assigned after the row search, so a Fenced parent wins and the parenthesis
            // takes the height of the whole Fenced element.
            var fenced = Parent as Fenced;
            if (fenced != null)
            {
                contentElement = fenced;

            }

            // The content's Size is read as it stands and nothing is measured here. The height is
            // only current if that element was measured before this one.
            Size sizeToConsider = (contentElement != null) ? contentElement.Size : GetStringSize("(", FontStyle.Normal, out baseline);
            // A missing callback and a callback that returns null both fall back to
            // Defaults.ParenthesisWidth. Example: content 20 high and a callback answer of 7 give
            // Size (7 + 1 + 3, 20 + 0 + 0) = (11, 20).
            var width = (callContext.GetParenthesisWidth == null) ? null : callContext.GetParenthesisWidth(sizeToConsider.Height);
            if (width == null)
            {
                width = Defaults.ParenthesisWidth;
            }
            Size = new Size(width.Value + Margin.Left + Margin.Right, sizeToConsider.Height + Margin.Bottom + Margin.Top);
            // Using the content's middle line, shifted by the top margin, centres the parenthesis
            // on the content's axis rather than on its box. With no content it uses half its own
            // height.
            if (contentElement != null)
            {
                MiddleLine = contentElement.MiddleLine + Margin.Top;
            }
            else
            {
                MiddleLine = Size.Height/2;
            }
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            // calculate
            var main = new Point(location.X, location.Y);
            main.Offset(XOffset, YOffset);
            var xOff = main.X;
            var yOff = main.Y;
            var pen = new Pen(Foreground, 1);
            // Both arc end points share one x near the right edge, inset by the left margin and
            // the pen thickness. Example: width 11, left margin 1 and pen 1 put them at xOff + 9.
            // The arc size is the element's full Size.
            var x = xOff + Size.Width - Margin.Left - pen.Thickness;
            var top = new Point(x, yOff);
            var bottom = new Point(x, yOff + Size.Height + Margin.Top - Margin.Left);
            
            dc.DrawArc(null, pen, new Point(top.X, top.Y), new Point(bottom.X, bottom.Y),
                       new Size(Size.Width, Size.Height), SweepDirection.Counterclockwise);
        }

        public override IMathTreeElement Copy()
        {
            return new LeftParenthesis();
        }

        public override List<IMathTreeElement> GetElements()
        {
            return new List<IMathTreeElement>{this};
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitLeftParenthesis(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
        }

        /// <summary>
        /// Backspace with the caret just after this element, or Delete with it just before, returns
        /// an edit result with this as the original and null as the replacement. Containers such as
        /// MathRootBase match that pair to swap the child out, which here deletes it.
        /// </summary>
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }


            if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.Backspace)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        return new EditCommandResult(true, null, this);
                    }
                }
                else if (command == MathEditorCommands.Delete)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        return new EditCommandResult(true, null, this);
                    }
                }
            }
            return base.HandleCommand(command, arguments);
        }

        public override IXmlElement SaveMathML()
        {
            return new XmlElement("mo", "(");
        }

        public override string ToString()
        {
            return "(";
        }

        /// <summary>
        /// Finds the matching closer in the same Row by nesting depth. Each later opener raises the
        /// count, a closer at count zero is the match, and any other closer lowers the count.
        /// Example: for the first opener in "( ( a ) b )", the inner ")" drops the count from 1 to
        /// 0 and the last ")" is returned. The result is null outside a Row or when there is no
        /// match.
        /// </summary>
        internal RightParenthesis FindRightParenthesis()
        {
            var row = Parent as Row;
            if (row != null)
            {
                var leftParenthesesFound = 0;
                for (int i = row.Elements.IndexOf(this) + 1; i < row.Elements.Count; ++i)
                {
                    var element = row.Elements[i];
                    if (element is LeftParenthesis)
                    {
                        leftParenthesesFound++;
                    }
                    var rp = element as RightParenthesis;
                    if (rp != null)
                    {
                        if (leftParenthesesFound == 0)
                        {
                            return rp;
                        }
                        leftParenthesesFound--;
                    }
                }
            }
            return null;
        }
    }
}
