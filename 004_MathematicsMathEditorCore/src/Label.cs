/*
 * An immutable text node drawn in normal style. It measures itself from its string size, draws
 * that string at its offset position and saves as a MathML mi element. It has no children and
 * overrides no command handling.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.MathML;

namespace Mathematics.MathEditor.Core
{
    public class Label : MathTreeElement
    {
        /// <summary>
        /// Null text is rejected here, so Measure, Draw, Copy and SaveMathML use Text without
        /// checks.
        /// </summary>
        public Label(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            Text = text;
        }

        public string Text { get; private set; }

        /// <summary>
        /// Counts as filled even when the text is an empty string.
        /// </summary>
        public override bool IsFilled
        {
            get { return true; }
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.Normal; }
        }

        public override void Measure(CallContext callContext)
        {
            double middleLine;
            Size = GetStringSize(Text, FontStyle.Normal, out middleLine);
            MiddleLine = middleLine;
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var point = new Point(location.X, location.Y);
            point.Offset(XOffset, YOffset);
            dc.DrawText(Text, point, FontFamily, FontStyle.Normal, FontSize, Foreground);
        }

        public override IMathTreeElement Copy()
        {
            return new Label(Text);
        }

        #region Utilities

        public override IXmlElement SaveMathML()
        {
            return new XmlElement("mi", Text);
        }

        /// <summary>
        /// Returns an empty list, unlike Leaf, which lists itself, so a label adds nothing to a
        /// parent's element listing.
        /// </summary>
        public override List<IMathTreeElement> GetElements()
        {
            return new List<IMathTreeElement>();
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitLabel(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
        }

        #endregion Utilities
    }
}
