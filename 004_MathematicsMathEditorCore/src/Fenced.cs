/*
 * Wraps one child expression between a left and a right parenthesis that it creates and owns, lays
 * the three out side by side, and routes editing and mouse input through them. Input is offered to
 * the child first, then to the left and right parenthesis, and only then to caret handling around
 * the fence itself and to the base class. When a child or a parenthesis reports an edit, the fence
 * either puts the child's replacement in place or returns an EditCommandResult that names the
 * fence as the element to replace, so its parent can remove the fence or unwrap it to its content.
 * Measure has to run before Draw, because Draw relies on the offsets that Measure sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mathematics.MathEditor.Core
{
    public class Fenced : MathTreeElement
    {
        private IMathTreeElement element;
        /// <summary>
        /// Both parentheses exist for the whole life of the fence and have it as Parent from
        /// construction onward.
        /// </summary>
        private readonly LeftParenthesis leftParenthesis;
        private readonly RightParenthesis rightParenthesis;
        
        public Fenced() : base()
        {
            leftParenthesis = new LeftParenthesis();
            leftParenthesis.Parent = this;
            rightParenthesis = new RightParenthesis();
            rightParenthesis.Parent = this;
        }

        public Fenced(IMathTreeElement element) 
            : this()
        {
            Element = element;
        }

        public IMathTreeElement Element
        {
            get
            {
                return element;
            }
            set
            {
                // Assigning the current child again does nothing and raises no change.
                if (element != value)
                {
                    // The old child is detached only while it still points here, so a child
                    // already moved under another parent keeps its new link.
                    if (element != null && element.Parent == this)
                    {
                        element.Parent = null;
                    }
                    element = value;
                    if (value != null)
                    {
                        value.Parent = this;
                    }
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Left one-line parenthesis
        /// </summary>
        public LeftParenthesis LeftParenthesis
        {
            get
            {
                return leftParenthesis;
            }
        }

        /// <summary>
        /// Right one-line parenthesis
        /// </summary>
        public RightParenthesis RightParenthesis
        {
            get
            {
                return rightParenthesis;
            }
        }

        public override EditPriorities EditPriority 
        { 
            get 
            { 
                return EditPriorities.Normal; 
            } 
        }

        /// <summary>
        /// The fence counts as filled exactly when its child does.
        /// </summary>
        public override bool IsFilled
        {
            get
            {
                return element.IsFilled;
            }
        }

        public override void Measure(CallContext callContext)
        {
            // The child is measured first and its size and middle line are copied in, so the
            // parentheses are measured while the fence already reports the child's dimensions.
            element.Measure(callContext);
            Size = new Size(element.Size.Width, element.Size.Height);
            MiddleLine = element.MiddleLine;
            RightParenthesis.Measure(callContext);
            LeftParenthesis.Measure(callContext);
            // With parentheses 6 wide and a child 20 by 30, the child starts at x 6 and the right
            // parenthesis at x 26. The fence becomes 32 wide and as tall as the tallest of the
            // three.
            element.XOffset = LeftParenthesis.Size.Width;
            element.YOffset = 0;
            RightParenthesis.XOffset = element.XOffset + element.Size.Width;
            RightParenthesis.YOffset = 0;
            LeftParenthesis.XOffset = 0;
            LeftParenthesis.YOffset = 0;
            Size = new Size(element.Size.Width + leftParenthesis.Size.Width + rightParenthesis.Size.Width,
               Math.Max(element.Size.Height, Math.Max(LeftParenthesis.Size.Height, RightParenthesis.Size.Height)));
            // Both parentheses take the child's middle line so they line up with the content's
            // axis.
            RightParenthesis.MiddleLine = MiddleLine;
            LeftParenthesis.MiddleLine = MiddleLine;
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            // All three parts are drawn from the same point; the XOffsets set in Measure spread
            // them apart.
            Point point = new Point(location.X, location.Y);
            point.Offset(XOffset, YOffset);
            leftParenthesis.Draw(callContext, point, dc);
            element.Draw(callContext, point, dc);
            rightParenthesis.Draw(callContext, point, dc);
        }

        public override IMathTreeElement Copy()
        {
            // The copy gets fresh parentheses from the constructor; only the child is copied.
            Fenced fenced = new Fenced();
            if (Element != null)
            {
                fenced.Element = Element.Copy();
            }
            return fenced;
        }

        public override List<IMathTreeElement> GetElements()
        {
            List<IMathTreeElement> elements = new List<IMathTreeElement>
            {
                this
            };
            // The order is the fence, the left parenthesis, the right parenthesis and then the
            // child's elements, which is not the visual left-to-right order.
            elements.AddRange(leftParenthesis.GetElements());
            elements.AddRange(rightParenthesis.GetElements());
            elements.AddRange(element.GetElements());
            return elements;
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitFenced(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            Element.DeepWalk(visitor);
        }

        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            // Invalid arguments are rejected before any part is consulted.
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }

            CommandResult result = element.HandleCommand(command, arguments);
            if (result.Handled)
            {
                EditCommandResult eResult = result as EditCommandResult;
                // A result whose OriginalElement is the current child and whose Element differs
                // means the child asked to be replaced. The replacement, which may be null,
                // becomes the new child.
                if (eResult != null && eResult.OriginalElement == element && eResult.Element != element)
                {
                    Element = eResult.Element;
                }
                if (Element == null)
                {
                    // With no child left, the fence reports null as its own replacement, which
                    // tells its parent to remove the fence.
                    return new EditCommandResult(true, null, this);
                }
                return result;
            }

            result = leftParenthesis.HandleCommand(command, arguments);
            if (result.Handled)
            {
                EditCommandResult eResult = result as EditCommandResult;
                // A parenthesis that reports null as its replacement was deleted. The fence then
                // unwraps: it puts the caret before the child and offers the child as its own
                // replacement.
                if (eResult != null && eResult.Element == null)
                {
                    arguments.SetSelection(Element, CaretLocations.Before);
                    return new EditCommandResult(true, Element, this);
                }
                return result;
            }
            result = rightParenthesis.HandleCommand(command, arguments);
            if (result.Handled)
            {
                EditCommandResult eResult = result as EditCommandResult;
                if (eResult != null && eResult.Element == null)
                {
                    arguments.SetSelection(Element, CaretLocations.After);
                    return new EditCommandResult(true, Element, this);
                }
                return result;
            }

            // When the caret sits directly on the fence, moving inward enters the child on the
            // near side. Delete before the fence or Backspace after it removes the parentheses by
            // replacing the fence with its child.
            if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.NavigateLeft && arguments.End.CaretLocation == CaretLocations.After)
                {
                    arguments.SetSelection(Element, CaretLocations.After);
                    return new CommandResult(true);
                }
                else if (command == MathEditorCommands.NavigateRight && arguments.End.CaretLocation == CaretLocations.Before)
                {
                    arguments.SetSelection(Element, CaretLocations.Before);
                    return new CommandResult(true);
                }
                else if (command == MathEditorCommands.Delete && arguments.End.CaretLocation == CaretLocations.Before)
                {
                    arguments.SetSelection(Element, CaretLocations.Before);
                    return new EditCommandResult(true, Element, this);
                }
                else if (command == MathEditorCommands.Backspace && arguments.End.CaretLocation == CaretLocations.After)
                {
                    arguments.SetSelection(Element, CaretLocations.After);
                    return new EditCommandResult(true, Element, this);
                }
            }
            return base.HandleCommand(command, arguments);
        }

        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            // Text goes only to the child and never to the parentheses; a replaced or emptied
            // child is handled the same way as in HandleCommand.
            CommandResult result = element.HandleTextInput(text, arguments);
            if (result.Handled)
            {
                EditCommandResult eResult = result as EditCommandResult;
                if (eResult != null && eResult.OriginalElement == element && eResult.Element != element)
                {
                    Element = eResult.Element;
                }
                if (Element == null)
                {
                    return new EditCommandResult(true, null, this);
                }
                return result;
            }
            return base.HandleTextInput(text, arguments);
        }

        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            CommandResult result = element.HandleMouseDown(point, arguments);
            if (result.Handled)
            {
                EditCommandResult eResult = result as EditCommandResult;
                if (eResult != null && eResult.OriginalElement == element && eResult.Element != element)
                {
                    Element = eResult.Element;
                }
                if (Element == null)
                {
                    return new EditCommandResult(true, null, this);
                }
                return result;
            }

            // A click that either parenthesis handles is returned unchanged, with no unwrapping.
            result = leftParenthesis.HandleMouseDown(point, arguments);
            if (result.Handled)
            {
                return result;
            }
            result = rightParenthesis.HandleMouseDown(point, arguments);
            if (result.Handled)
            {
                return result;
            }
            return base.HandleMouseDown(point, arguments);
        }

        public override IXmlElement SaveMathML()
        {
            // Only the child is written, with no open or close attributes, so reading the output
            // back through MathMLParser yields a Fenced again.
            XmlElement fenced = new XmlElement("mfenced");
            IXmlElement el = Element.SaveMathML();
            fenced.Add(el);
            return fenced;
        }
    }
}
