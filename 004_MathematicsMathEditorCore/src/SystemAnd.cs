/*
 * Stacks its children vertically, one per line, beside a brace drawn on the left, showing
 * statements joined by AND. It reuses Row's child handling but allows nested rows, so a Row that
 * replaces a child stays one stacked entry instead of being merged in. Measure, the MathML output
 * and the text output all follow the children's order.
 */
namespace Mathematics.MathEditor.Core
{
    using System.Text;

    /// <summary>
    /// Represents system of equations (or inequalities) joined by AND operator
    /// </summary>
    public class SystemAnd : Row
    {
        private readonly Brace brace;

        private const double BraceMargin = 5;

        public SystemAnd()
        {
            // The brace is not in Elements, so the collection handler never parents it; its Parent
            // is set here. Its width of 6 stays fixed while Measure stretches its height to the
            // whole system.
            this.brace = new Brace();
            this.brace.Size = new Size(6, 0);
            this.brace.Parent = this;
        }

        protected override bool AllowNestedRow
        {
            get
            {
                return true;
            }
        }

        public Brace Brace
        {
            get { return this.brace; }
        }

        /// <summary>
        /// Gets the edit priority.
        /// </summary>
        /// <value>
        /// The edit priority.
        /// </value>
        public override EditPriorities EditPriority
        {
            get
            {
                return EditPriorities.Normal;
            }
        }

        public override void Measure(CallContext callContext)
        {
            var width = 0d;
            var height = 0d;
            foreach (var element in this.Elements)
            {
                element.Measure(callContext);

                // Every child starts after the brace plus BraceMargin and sits directly below the
                // previous one. For children 40×20 and 50×30 and a brace width of 6, the offsets
                // are (11, 0) and (11, 20), and the system is 61×50 with its middle line at 25.
                element.XOffset = this.brace.Size.Width + BraceMargin;
                element.YOffset = height;
                if (width < element.Size.Width)
                {
                    width = element.Size.Width;
                }

                height += element.Size.Height;
            }

            this.Size = new Size(width + this.brace.Size.Width + BraceMargin, height);
            this.brace.Size = new Size(this.brace.Size.Width, this.Size.Height);
            this.MiddleLine = this.Size.Height / 2;
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var childLocation = new Point(location.X, location.Y);
            childLocation.Offset(this.XOffset, this.YOffset);
            // The brace is drawn at the shifted origin. base.Draw is given the unshifted location
            // because Row.Draw adds this element's offsets itself.
            this.brace.Draw(callContext, childLocation, dc);

            base.Draw(callContext, location, dc);
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitSystemAnd(this, args);
        }
        /// <summary>
        /// Each child becomes one table row holding one cell.
        /// </summary>
        public override IXmlElement SaveMathML()
        {
            var element = new XmlElement("mtable");
            foreach (var e in this.Elements)
            {
                var tr = new XmlElement("mtr");
                var td = new XmlElement("mtd");
                var child = e.SaveMathML();
                td.Add(child);
                tr.Add(td);
                element.Add(tr);
            }

            return element;
        }

        /// <summary>
        /// For two children the result is the first child's text, then AND, then the second child's
        /// text; no separator follows the last child.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            for (var index = 0; index < this.Elements.Count; index++)
            {
                var item = this.Elements[index];
                builder.Append(item);

                if (index < this.Elements.Count - 1)
                {
                    builder.Append(" AND ");
                }
            }

            return builder.ToString();
        }
    }
}
