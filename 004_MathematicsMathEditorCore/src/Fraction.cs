/*
 * Represents a fraction node in the editable math tree: a numerator and a denominator stacked
 * around a horizontal Line separator. Measure stacks the three parts vertically and centres the
 * narrower part, and must run before Draw, which relies on the offsets it sets. Keyboard commands,
 * text input and mouse clicks first try the fraction's own caret jumps, then go to the numerator,
 * then to the denominator. When an edit replaces or removes a part, the new part is written back
 * through the property setters, which keep Parent links and raise change notifications.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.MathML;

namespace Mathematics.MathEditor.Core
{
    public class Fraction : MathTreeElement
    {
        /// <summary>
        /// Builds a fraction with no parts; Copy uses this and then assigns copied parts through
        /// the setters.
        /// </summary>
        public Fraction()
            : this(null, null)
        { }

        /// <summary>
        /// True only when both parts report filled; both parts must be set when this is read.
        /// </summary>
        public override bool IsFilled
        {
            get
            {
                if (!Numerator.IsFilled) return false;
                if (!Denominator.IsFilled) return false;
                return true;
            }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each non-null part gets this
        /// fraction as its Parent. The separator is created and parented once here and can never be
        /// replaced.
        /// </summary>
        public Fraction(IMathTreeElement numerator, IMathTreeElement denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
            separator = new Line();
            separator.Parent = this;
        }

        private IMathTreeElement numerator;
        public IMathTreeElement Numerator
        {
            get { return numerator; }
            set
            {
                // Assigning the same instance does nothing and raises no event. Otherwise the old
                // part is detached only if it still points at this fraction, so a part that has
                // already moved under another parent keeps that parent.
                if (numerator != value)
                {
                    if (numerator != null && numerator.Parent == this)
                        numerator.Parent = null;

                    numerator = value;

                    if (value != null)
                        value.Parent = this;

                    // Raised after the Parent links are updated, so listeners see the new
                    // structure.
                    RaiseChanged();
                }
            }
        }

        private IMathTreeElement denominator;
        public IMathTreeElement Denominator
        {
            get { return denominator; }
            set
            {
                // Same rules as Numerator: detach the old part only if this fraction still owns
                // it, adopt the new one, then notify.
                if (denominator != value)
                {
                    if (denominator != null && denominator.Parent == this)
                        denominator.Parent = null;

                    denominator = value;

                    if (value != null)
                        value.Parent = this;

                    RaiseChanged();
                }
            }
        }

        readonly Line separator;
        public Line Separator
        {
            get { return separator; }
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.Normal; }
        }

        /// <summary>
        /// Children are measured first because the separator width and all offsets depend on their
        /// sizes. Example: a 30×20 numerator, a 50×18 denominator and a separator of height h after
        /// its own Measure put the separator 50 wide at Y=20 and the denominator at Y=20+h. The
        /// numerator is shifted right by (50−30)/2=10 and the whole fraction is 50 by 38+h.
        /// </summary>
        public override void Measure(CallContext callContext)
        {
            Numerator.Measure(callContext);
            Denominator.Measure(callContext);
            var separatorWidth = Math.Max(Numerator.Size.Width, Denominator.Size.Width);
            separator.Size = new Size(separatorWidth, 1);
            separator.Measure(callContext);
            Numerator.YOffset = 0;
            separator.YOffset = numerator.Size.Height;
            Denominator.YOffset = numerator.Size.Height + separator.Size.Height;

            // Only the narrower part is shifted, by half the width difference, which centres it
            // over the separator; equal widths leave both at X=0.
            if (Numerator.Size.Width > Denominator.Size.Width)
            {
                Numerator.XOffset = 0;
                Denominator.XOffset = (Numerator.Size.Width - Denominator.Size.Width) / 2;
            }
            else if (Numerator.Size.Width < Denominator.Size.Width)
            {
                Numerator.XOffset = (Denominator.Size.Width - Numerator.Size.Width) / 2;
                Denominator.XOffset = 0;
            }
            else
            {
                Numerator.XOffset = 0;
                Denominator.XOffset = 0;
            }


            Size = new Size(Math.Max(numerator.Size.Width, denominator.Size.Width),
                numerator.Size.Height + separator.Size.Height + denominator.Size.Height);
            // The fraction's middle line is the separator's middle, measured from the fraction's
            // top.
            MiddleLine = separator.YOffset + separator.MiddleLine;
        }

        /// <summary>
        /// Every child gets the same origin: this fraction's location plus its own offsets. Each
        /// child then applies its own offsets from Measure, as Leaf.Draw and Label.Draw do.
        /// </summary>
        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var position = new Point(location.X, location.Y);
            position.Offset(XOffset, YOffset);
            Numerator.Draw(callContext, position, dc);
            separator.Draw(callContext, position, dc);
            Denominator.Draw(callContext, position, dc);
        }

        /// <summary>
        /// Deep-copies both parts; the copy gets a fresh separator from the constructor instead of
        /// a copy of this one.
        /// </summary>
        public override IMathTreeElement Copy()
        {
            var fraction = new Fraction();
            if (Numerator != null)
                fraction.Numerator = Numerator.Copy();
            if (Denominator != null)
                fraction.Denominator = Denominator.Copy();

            return fraction;
        }

        /// <summary>
        /// Fraction-specific caret jumps are checked first. From after the fraction, NavigateLeft
        /// enters the denominator, and from before it, NavigateRight enters the numerator. From
        /// before the numerator, NavigateRight jumps into the denominator; from before the
        /// denominator, NavigateLeft goes to before the numerator. Anything else goes to the parts,
        /// then to the base class.
        /// </summary>
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
                return CommandResult.False;

            if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.SetSelection(denominator, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(numerator, CaretLocations.Inside);
                        return new CommandResult(true);
                    }
                }
            }
            else if (arguments.End.MathTreeElement == numerator)
            {
                if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(denominator, CaretLocations.Inside);
                        return new CommandResult(true);
                    }
                }
            }
            else if (arguments.End.MathTreeElement == denominator)
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(numerator, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
            }


            // Subtree handling may replace a part, for example a leaf that becomes a row, and
            // yields the result to pass upward.
            CommandResult inSubtreeCommandResult;
            if (handleCommandInSubtree((e) => e.HandleCommand(command, arguments), command, arguments, out inSubtreeCommandResult))
                return inSubtreeCommandResult;

            return base.HandleCommand(command, arguments);
        }

        /// <summary>
        /// MathEditorCommands.None is passed, so a part emptied by text input gets the caret after
        /// the surviving part instead of the Delete placement.
        /// </summary>
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            CommandResult inSubtreeCommandResult;
            if (handleCommandInSubtree(e => e.HandleTextInput(text, arguments), MathEditorCommands.None, arguments, out inSubtreeCommandResult))
                return inSubtreeCommandResult;

            return base.HandleTextInput(text, arguments);
        }

        /// <summary>
        /// Clears any part that is the deleted element itself, then recurses into the remaining
        /// parts and stores their returned replacements. If the numerator ends up null, the
        /// denominator (possibly null) is returned so the caller can replace the fraction with it;
        /// otherwise a null denominator returns the numerator. With both parts present, the base
        /// class decides.
        /// </summary>
        public override IMathTreeElement Delete(IMathTreeElement element)
        {
            if (Numerator == element)
                Numerator = null;
            if (Denominator == element)
                Denominator = null;

            if (Numerator != null)
                Numerator = Numerator.Delete(element);
            if (Denominator != null)
                Denominator = Denominator.Delete(element);

            if (numerator == null)
                return denominator;

            if (denominator == null)
                return numerator;

            return base.Delete(element);
        }

        /// <summary>
        /// Runs func on the numerator and, only if that was not handled, on the denominator. A
        /// handled EditCommandResult whose OriginalElement is the current part and whose Element
        /// differs replaces that part. If the part becomes null, the fraction collapses: the caret
        /// goes to the other part (before it for Delete, after it otherwise). The result then asks
        /// the parent to put that other part in place of this fraction. Returns false when neither
        /// part handled the call.
        /// </summary>
        private bool handleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, MathEditorCommands command, HandleArguments arguments, out CommandResult commandResult)
        {
            commandResult = null;

            var numeratorResult = func(numerator);
            if (numeratorResult.Handled == true)
            {
                var editCommandResult = numeratorResult as EditCommandResult;
                if (editCommandResult != null)
                {
                    if (editCommandResult.OriginalElement == Numerator && editCommandResult.Element != Numerator)
                        Numerator = editCommandResult.Element;
                }

                // A null numerator here means the edit removed it, for example Backspace in an
                // empty Leaf, which returns a null element.
                if (Numerator == null)
                {
                    var caretLocation = CaretLocations.After;
                    if (command == MathEditorCommands.Delete)
                        caretLocation = CaretLocations.Before;

                    arguments.SetSelection(Denominator, caretLocation);
                    commandResult = new EditCommandResult(true, Denominator, this);
                }
                else
                {
                    commandResult = numeratorResult;
                }

                return true;
            }

            var denominatorResult = func(denominator);
            if (denominatorResult.Handled == true)
            {
                var editCommandResult = denominatorResult as EditCommandResult;
                if (editCommandResult != null)
                {
                    if (editCommandResult.OriginalElement == Denominator && editCommandResult.Element != Denominator)
                        Denominator = editCommandResult.Element;
                }

                if (Denominator == null)
                {
                    var caretLocation = CaretLocations.After;
                    if (command == MathEditorCommands.Delete)
                        caretLocation = CaretLocations.Before;

                    arguments.SetSelection(Numerator, caretLocation);
                    commandResult = new EditCommandResult(true, Numerator, this);
                }
                else
                {
                    commandResult = denominatorResult;
                }

                return true;
            }

            return false;
        }

        #region Utilities

        /// <summary>
        /// Flattens the subtree in order: this fraction, then the elements of the numerator,
        /// separator and denominator.
        /// </summary>
        public override List<IMathTreeElement> GetElements()
        {
            var elements = new List<IMathTreeElement>() { this };
            elements.AddRange(Numerator.GetElements());
            elements.AddRange(Separator.GetElements());
            elements.AddRange(Denominator.GetElements());
            return elements;
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitFraction(this, args);
        }

        /// <summary>
        /// Walks only the two parts; the separator is not visited.
        /// </summary>
        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            Numerator.DeepWalk(visitor);
            Denominator.DeepWalk(visitor);
        }

        /// <summary>
        /// Hit-tests each part in turn. When the numerator is narrower, the empty bands on either
        /// side of it also map to it: a click in the right band puts the caret before the
        /// numerator, and in the left band inside it. The denominator gets the mirror treatment
        /// when it is the narrower one. All bounds are strict, so a click exactly on a band edge is
        /// not caught here.
        /// </summary>
        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            var numeratorResult = numerator.HandleMouseDown(point, arguments);
            if (numeratorResult.Handled == true)
                return numeratorResult;
            if (numerator.Size.Width < denominator.Size.Width)
            {
                // Example: a 50-wide denominator and a 30-wide numerator give 10-unit bands on
                // each side of the numerator.
                var numeratorStart = (denominator.Size.Width - numerator.Size.Width) / 2;
                // Check on right.
                var absolutePosition = numerator.GetAbsolutePosition();
                var min = absolutePosition.X + numerator.Size.Width;
                var max = absolutePosition.X + numerator.Size.Width + numeratorStart;
                var top = absolutePosition.Y;
                var bottom = absolutePosition.Y + numerator.Size.Height;
                if (min < point.X && point.X < max && top < point.Y && point.Y < bottom)
                {
                    arguments.SetSelection(numerator, CaretLocations.Before);
                    return CommandResult.True;
                }

                // Check on left.
                min = absolutePosition.X - numeratorStart;
                max = absolutePosition.X;
                if (min < point.X && point.X < max && top < point.Y && point.Y < bottom)
                {
                    arguments.SetSelection(numerator, CaretLocations.Inside);
                    return CommandResult.True;
                }
            }

            var denominatorResult = denominator.HandleMouseDown(point, arguments);
            if (denominatorResult.Handled == true)
                return denominatorResult;
            if (numerator.Size.Width > denominator.Size.Width)
            {
                var denominatorStart = (numerator.Size.Width - denominator.Size.Width) / 2;
                // Check on right.
                var absolutePosition = denominator.GetAbsolutePosition();
                var min = absolutePosition.X + denominator.Size.Width;
                var max = absolutePosition.X + denominator.Size.Width + denominatorStart;
                var top = absolutePosition.Y;
                var bottom = absolutePosition.Y + denominator.Size.Height;
                if (min < point.X && point.X < max && top < point.Y && point.Y < bottom)
                {
                    arguments.SetSelection(denominator, CaretLocations.Before);
                    return CommandResult.True;
                }

                // Check on left.
                min = absolutePosition.X - denominatorStart;
                max = absolutePosition.X;
                if (min < point.X && point.X < max && top < point.Y && point.Y < bottom)
                {
                    arguments.SetSelection(denominator, CaretLocations.Inside);
                    return CommandResult.True;
                }
            }


            return base.HandleMouseDown(point, arguments);
        }

        /// <summary>
        /// Writes an mfrac with the numerator first and the denominator second. A missing part is
        /// written as an empty mi, so the element always has two children.
        /// </summary>
        public override IXmlElement SaveMathML()
        {
            var frac = new XmlElement("mfrac");
            IXmlElement numeratorXml, denominatorXml;

            numeratorXml = numerator == null ? Leaf.EmptyLeafMathML : numerator.SaveMathML();
            frac.Add(numeratorXml);

            denominatorXml = denominator == null ? Leaf.EmptyLeafMathML : denominator.SaveMathML();
            frac.Add(denominatorXml);

            return frac;
        }

        #endregion Utilities
    }
}
