/*
 * Provides the common layer for radical elements: a RadicalSymbol created once and parented here,
 * plus a replaceable radicand. Measure lays out an optional index, the radicand and the radical
 * with fixed padding. Draw paints the radical and radicand relative to this element's offset
 * origin. Commands from outside move the caret into the radicand; other commands go to the
 * radicand, whose reported replacement is adopted, and a null radicand reports the whole root as
 * deleted. Subclasses supply Visit and may pass an index to the protected Measure.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public abstract class MathRootBase : MathTreeElement
    {
        /// <summary>
        /// The reference never changes, but Measure rewrites the symbol's Size, YOffset,
        /// TopLineXOffset and MiddleLine on each layout.
        /// </summary>
        private readonly RadicalSymbol radix;
        private IMathTreeElement radicand;

        public abstract override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args);

        protected MathRootBase()
        {
            radix = new RadicalSymbol();
            radix.Parent = this;
        }

        public RadicalSymbol Radix
        {
            get { return radix; }
        }

        public IMathTreeElement Radicand
        {
            get { return radicand; }
            // Setting the same element does nothing. The old radicand is detached only if it still
            // names this element as its parent.
            set
            {
                if (radicand != value)
                {
                    if (radicand != null && radicand.Parent == this)
                    {
                        radicand.Parent = null;
                    }
                    radicand = value;
                    if (value != null)
                    {
                        value.Parent = this;
                    }
                    RaiseChanged();
                }
            }
        }

        public override bool IsFilled
        {
            get
            {
                if (!Radicand.IsFilled)
                {
                    return false;
                }
                return true;
            }
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.Normal; }
        }

        public override void Measure(CallContext callContext)
        {
            Measure(callContext, null);
        }

        /// <summary>
        /// Both children are measured first, because every offset below depends on their sizes.
        /// </summary>
        protected void Measure(CallContext callContext, IMathTreeElement index)
        {
            if (index != null)
            {
                index.Measure(callContext);
            }
            Radicand.Measure(callContext);
            // iHeight is the index height plus 10, the space the raised index needs. It stays 0
            // without an index.
            var iHeight = 0.0;
            if (index != null)
            {
                iHeight = index.Size.Height + 10;
            }
            // Example: an index 6 wide and 8 high over a radicand 20 wide and 12 high gives
            // iHeight 18 and index YOffset max(12 - 18, 0) = 0. It also gives indexOffset 6, so
            // the radicand starts at x = 10.
            double indexOffset;
            if (index != null)
            {
                index.XOffset = 0;
                index.YOffset = Math.Max(Radicand.Size.Height - iHeight, 0);
                indexOffset = index.Size.Width;
            }
            else
            {
                indexOffset = 5;
            }
            Radicand.XOffset = indexOffset + 4;
            // When the raised index is taller than the radicand, the rest moves down by the
            // difference. In the example indexAlign is 6, the radicand sits at y = 10 and the
            // radical at y = 6, leaving a 4-unit gap for the radical's top line.
            var indexAlign = Math.Max(iHeight - Radicand.Size.Height, 0);
            Radicand.YOffset = indexAlign + 4;

            // The radical spans the index slot, the 4-unit gap and the radicand: 6 + 4 + 20 = 30
            // wide and 16 high in the example. With no index the slot is 5, giving 29 by 16.
            Radix.Size = new Size(indexOffset + 4 + Radicand.Size.Width, Radicand.Size.Height + 4);
            Radix.YOffset = indexAlign;
            Radix.TopLineXOffset = indexOffset + 4;

            Radix.MiddleLine = Radicand.MiddleLine + Radicand.YOffset;
            // The height runs to the radicand's bottom (10 + 12 = 22 in the example), so an index
            // taller than the radicand adds its excess above.
            Size = new Size(Radix.Size.Width, Radicand.YOffset + Radicand.Size.Height);
            MiddleLine = Radix.MiddleLine;
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var main = new Point(location.X, location.Y);
            main.Offset(XOffset, YOffset);
            Radix.Draw(callContext, main, dc);
            Radicand.Draw(callContext, main, dc);
        }

        public override IXmlElement SaveMathML()
        {
            var xml = new XmlElement("msqrt");
            IXmlElement element;
            
            if (Radicand == null)
            {
                element = Leaf.EmptyLeafMathML;
            }
            else
            {
                element = Radicand.SaveMathML();
            }
            xml.Add(element);

            return xml;
        }

        /// <summary>
        /// From outside, moving left past the end or right past the start enters the radicand on
        /// that same side.
        /// </summary>
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }

            if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.SetSelection(radicand, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(radicand, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
            }
            CommandResult result;
            if (HandleCommandInSubtree(e => e.HandleCommand(command, arguments), arguments, out result))
            {
                return result;
            }

            return base.HandleCommand(command, arguments);
        }

        /// <summary>
        /// This is private, so MathRoot's own subtree handler does not replace it, and MathRoot's
        /// call to base.HandleCommand reaches this one. A null radicand after the edit is reported
        /// as deletion of this whole root: null replacement, with this as the original.
        /// </summary>
        private bool HandleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, HandleArguments arguments,
                                            out CommandResult commandResult)
        {
            commandResult = null;
            var result = func(Radicand);
            if (result.Handled)
            {
                var edit = result as EditCommandResult;
                if (edit != null)
                {
                    if (edit.OriginalElement == Radicand)
                    {
                        if (edit.Element != Radicand)
                        {
                            Radicand = edit.Element;
                        }
                    }
                }
                if (Radicand == null)
                {
                    commandResult = new EditCommandResult(true, null, this);
                }
                else
                {
                    commandResult = result;
                }
                return true;
            }
            return false;
        }

        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            // Clicks go only to the radicand here; the radical symbol is not hit-tested.
            var result = Radicand.HandleMouseDown(point, arguments);
            if (result.Handled)
            {
                return result;
            }
            return base.HandleMouseDown(point, arguments);
        }
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            CommandResult result;
            if (HandleCommandInSubtree(e => e.HandleTextInput(text, arguments), arguments, out result))
            {
                return result;
            }

            return base.HandleTextInput(text, arguments);
        }

        public override List<IMathTreeElement> GetElements()
        {
            // The flattened order is this element, then the radical symbol's elements, then the
            // radicand's.
            var l = new List<IMathTreeElement> {this};
            l.AddRange(Radix.GetElements());
            l.AddRange(Radicand.GetElements());
            return l;
        }
    }
}
