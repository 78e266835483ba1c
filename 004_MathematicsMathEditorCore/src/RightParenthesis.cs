/*
 * Draws a closing parenthesis as an arc whose height follows the content it closes. Measure scans
 * leftward in the parent Row for the nearest content element and for the matching LeftParenthesis,
 * skipping nested pairs by depth. It then sizes this parenthesis and writes the same size and a
 * shared middle line into that left parenthesis. FindLeftParenthesis repeats the matching scan
 * without the sizing. Backspace after it or Delete before it removes it.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.Xml;

namespace Mathematics.MathEditor.Core
{
	/// <summary>
	/// Represents right parenthesis ')'.
	/// </summary>
	public class RightParenthesis : MathTreeElement
	{
	    /// <summary>
		/// Default constructor.
		/// </summary>
		public RightParenthesis()
		{
			Margin = new Thickness 
                {
                    Left = 3,
                    Right = 1,
                    Top = 0,
                    Bottom = 0,
                };
		}

		public override EditPriorities EditPriority
		{
			get { return EditPriorities.VeryLow; }
		}

		/// <summary>
		/// Returns true if the element is filled; otherwise false.
		/// </summary>
		public override bool IsFilled
		{
			get { return true; }
		}

		/// <summary>
		/// Measures the element and sets its size.
		/// </summary>
		/// <param name="callContext"></param>
		public override void Measure(CallContext callContext)
		{
			IMathTreeElement contentElement = null;
			LeftParenthesis leftParenthesis = null;

			var row = Parent as Row;
			if (row != null)
			{
				int depth = 0;
				// Scans leftward from just before this element. A nested right parenthesis raises
				// depth and the next left one lowers it. Example: in ( ( a ) b ), the last
				// parenthesis takes b as content, skips the inner pair and matches the first (.
				for (int i = row.Elements.IndexOf(this) - 1; i >= 0; i--)
				{
					// Stops once both are found. Because the check sits at the top of the loop, it
					// takes effect on the following step.
					if (contentElement != null && leftParenthesis != null)
						break;
					IMathTreeElement element = row.Elements[i];
					if (contentElement == null && !(element is LeftParenthesis) && !(element is RightParenthesis))
						contentElement = element;
					if (element is RightParenthesis)
						depth++;
					var left = element as LeftParenthesis;
					if (left != null)
					{
						if (depth == 0)
							leftParenthesis = left;
						else
							depth--;
					}
				}
			}

			var fenced = Parent as Fenced;
			// Inside a Fenced, the whole Fenced is the content, overriding anything found in a
			// row.
			if (fenced != null)
				contentElement = fenced;

            double baseline;
		    // Reads the content's existing Size, so the content must have been measured earlier.
		    // With no content, the size of a '(' glyph is used instead.
		    Size parenthesisSize = contentElement != null 
                ? contentElement.Size 
                : GetStringSize("(", FontStyle.Normal, out baseline);
		    double? parenthesisWidth = callContext.GetParenthesisWidth != null
		                              ? callContext.GetParenthesisWidth(parenthesisSize.Height)
		                              : null;
			// Height is the larger of the content height plus margins and the matched left
			// parenthesis height. Content 18 high beside a left parenthesis 20 high gives 20.
			Size = new Size
			{
                Width = (parenthesisWidth ?? Defaults.ParenthesisWidth) + Margin.Left + Margin.Right,
				Height = Math.Max(parenthesisSize.Height + Margin.Bottom + Margin.Top, 
                    leftParenthesis != null ? leftParenthesis.Size.Height : 0.0)
			};

			MiddleLine = (contentElement != null)
				? contentElement.MiddleLine + Margin.Top
				: Size.Height / 2 ;
			// The matched left parenthesis is given this exact size, and both halves take the
			// larger of their two middle lines.
			if (leftParenthesis != null)
			{
				leftParenthesis.Size = Size;
				leftParenthesis.MiddleLine =
					MiddleLine = Math.Max(leftParenthesis.MiddleLine, MiddleLine);
			}
		}

		/// <summary>
		/// Draws the element.
		/// </summary>
		public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
		{
            var point = new Point(location.X, location.Y);
			point.Offset(XOffset + Margin.Left, YOffset + Margin.Top);
			drawRightParenthesis(dc, point,
                new Size
                {
                    Width = Size.Width - Margin.Left - Margin.Right,
                    Height = Size.Height - Margin.Top - Margin.Bottom
                },
                Foreground);
		}

		/// <summary>
		/// Creates the new element with the same structure and properties as the current.
		/// </summary>
		/// <returns></returns>
		public override IMathTreeElement Copy()
		{
			return new RightParenthesis();
		}

		private void drawRightParenthesis(IDrawingContext dc, Point point, Size size, Brush brush)
		{
			double x = point.X;
			double y = point.Y;
			
			var topPoint = new Point(x, y);
            var bottomPoint = new Point(x, y + size.Height);
            var pen = new Pen(brush, 1);

            // The arc runs from the top to the bottom of the content area at the same x, with the
            // content size passed as the arc size.
            dc.DrawArc(null, pen, 
                new Point(topPoint.X, topPoint.Y), new Point(bottomPoint.X, bottomPoint.Y), 
                size, SweepDirection.Clockwise);
		}

		public override List<IMathTreeElement> GetElements()
		{
			return new List<IMathTreeElement> { this };
		}

		public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
		{
			return visitor.VisitRightParenthesis(this, args);
		}

		protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
		{
		}

		public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
		{
            if (!arguments.IsValid)
                return CommandResult.False;

			if (arguments.End.MathTreeElement == this)
			{
				// Backspace with the caret after this parenthesis, or Delete with the caret before
				// it, removes it and reports a null replacement.
				if (command == MathEditorCommands.Backspace && arguments.End.CaretLocation == CaretLocations.After)
					return new EditCommandResult(true, null, this);
				if (command == MathEditorCommands.Delete && arguments.End.CaretLocation == CaretLocations.Before)
					return new EditCommandResult(true, null, this);
			}
			return base.HandleCommand(command, arguments);
		}

		public override IXmlElement SaveMathML()
		{
			return new XmlElement("mo", ToString());
		}

		public override string ToString()
		{
			return ")";
		}

		/// <summary>
		/// Returns null when the parent is not a Row or when no unmatched left parenthesis lies to
		/// the left.
		/// </summary>
		public LeftParenthesis FindLeftParenthesis()
		{
			var row = Parent as Row;
			if (row != null)
			{
				int depth = 0;
				for (int i = row.Elements.IndexOf(this) - 1; i >= 0; i--)
				{
					IMathTreeElement element = row.Elements[i];
					if (element is RightParenthesis)
						depth++;
					var left = element as LeftParenthesis;
					if (left != null)
					{
						if (depth == 0)
							return left;
						depth--;
					}
				}
			}
			return null;
		}
	}
}
