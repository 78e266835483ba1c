using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.Properties;
using Mathematics.MathEditor.Core.Xml;

namespace Mathematics.MathEditor.Core
{
	/// <summary>
	/// Represents a math symbol that plays grouping role. First v left part of radical symbol.
	/// </summary>
	public class RadicalSymbol : MathTreeElement
	{
        /// <summary>
        /// Rise of the short tick above the lowest point, in drawing units.
        /// </summary>
        public const double AppendixYOffset = 10;
		/// <summary>
		/// Относительно нижней точки v.
		/// </summary>
		public const double AppendixXOffset = 5;
		/// <summary>
		/// Not used in this class; available to code that lays out the sign.
		/// </summary>
		public const double LinesMargin = 4;

		/// <summary>
		/// Returns true if the element is filled; otherwise false.
		/// </summary>
		public override bool IsFilled
		{
			get { return true; }
		}

		public override EditPriorities EditPriority
		{
			get { return EditPriorities.VeryLow; }
		}

		/// <summary>
		/// Horizontal offset of the top line of the symbol relative to the current point.
		/// </summary>
		public double TopLineXOffset { get; set; }

		/// <summary>
		/// Measures the element.
		/// </summary>
		public override void Measure(CallContext callContext)
		{
		}

		/// <summary>
		/// Draws the element.
		/// </summary>
		public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
		{
			var point = new Point(location.X, location.Y);
			point.Offset(XOffset, YOffset);

        	// The bar runs from TopLineXOffset to the full width; the long stroke falls
        	// AppendixXOffset to the left, down to the bottom edge.
        	var topLinePointA = new Point(point.X + TopLineXOffset, point.Y);
            var topLinePointB = new Point(point.X + Size.Width, point.Y);
            var downPoint = new Point(topLinePointA.X - AppendixXOffset, point.Y + Size.Height);
		    var appendixPoint = new Point(
                downPoint.X - AppendixXOffset, 
                downPoint.Y - AppendixYOffset);

            drawMathRoot(dc, Foreground, topLinePointA, topLinePointB, downPoint, appendixPoint);
		}

		public override IMathTreeElement Copy()
		{
			return new RadicalSymbol();
		}

		public override IXmlElement SaveMathML()
		{
			throw new NotImplementedException();
		}

        private void drawMathRoot(IDrawingContext dc, Brush brush, 
            Point topLinePointA, Point topLinePointB, Point downPoint, Point appendixPoint)
		{
            var pen = new Pen(brush, 1.0);

            // Drawing upper line without appendix
            dc.DrawLine(pen, topLinePointA, topLinePointB);

            // Drawing down line
            dc.DrawLine(pen, topLinePointA, downPoint);

            // Drawing appendix
            dc.DrawLine(pen, downPoint, appendixPoint);
		}

		public override CommandResult HandleTextInput(string text, HandleArguments arguments)
		{
			// Text cannot be typed into the sign.
			return CommandResult.False;
		}

		public override List<IMathTreeElement> GetElements()
		{
			return new List<IMathTreeElement> { this };
		}

		public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
		{
			return visitor.VisitRadicalSymbol(this, args);
		}

		protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
		{
		}
	}
}
