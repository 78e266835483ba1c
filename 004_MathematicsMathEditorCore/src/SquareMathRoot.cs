/*
 * Represents a square root. The constructor stores the given radicand, Visit dispatches to the
 * visitor's square-root method, and DeepWalkDown walks the radicand and then the radix. Copy
 * deep-copies only the radicand into a new root; the copy's Radix is whatever the new instance
 * holds.
 */
namespace Mathematics.MathEditor.Core
{
    using System;

    /// <summary>
    /// Represents square mathematical root.
    /// </summary>
    public class SquareMathRoot : MathRootBase
    {
        /// <summary>
        /// The parameterless form leaves the radicand null.
        /// </summary>
        public SquareMathRoot() : this(null)
        {
        }

        public SquareMathRoot(IMathTreeElement radicand)
        {
            this.Radicand = radicand;
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitSquareMathRoot(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            this.Radicand.DeepWalk(visitor);
            this.Radix.DeepWalk(visitor);
        }

        public override IMathTreeElement Copy()
        {
            var result = new SquareMathRoot();

            if (this.Radicand != null)
            {
                result.Radicand = this.Radicand.Copy();
            }

            return result;
        }
    }
}
