/*
 * Extends the radical of MathRootBase with an optional index drawn before the radicand. The Index
 * setter keeps parent links in step, and Measure hands the index to the base layout. Draw paints
 * the index at this element's origin before the base paints the radical and radicand. Commands
 * first try moving the caret between index and radicand, then go to handleCommandInSubtree, which
 * lets the index and then the radicand handle them and adopts any replacement they report.
 * Removing either child collapses the root into the remaining one.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public class MathRoot : MathRootBase
    {
        /// <summary>
        /// Backing field for Index. Null means no index, and the base layout then uses its fixed
        /// 5-unit slot instead.
        /// </summary>
        private IMathTreeElement index;

        /// <summary>
        /// Both constructors chain to the parameterless one, so the base constructor's
        /// RadicalSymbol exists before the children are set.
        /// </summary>
        public MathRoot(IMathTreeElement radicand) : this()
        {
            Radicand = radicand;
        }

        public MathRoot(IMathTreeElement radicand, IMathTreeElement index) : this()
        {
            Radicand = radicand;
            Index = index;
        }

        public MathRoot()
        {
        }

        /// <summary>
        /// Setting the same element does nothing. Otherwise the old index is detached only if it
        /// still names this root as its parent, the new one is adopted, and a change is raised.
        /// </summary>
        public IMathTreeElement Index
        {
            get { return index; }
            set
            {
                if (index != value)
                {
                    if (index != null && index.Parent == this)
                    {
                        index.Parent = null;
                    }
                    index = value;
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
                // A root built without an index is filled when its radicand is.
                if (Index != null && !Index.IsFilled)
                {
                    return false;
                }
                return base.IsFilled;
            }
        }

        public override void Measure(CallContext callContext)
        {
            // Passing the index lets the base reserve width and height for it; the base's own
            // Measure passes null.
            Measure(callContext, Index);
        }

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var main = new Point(location.X, location.Y);
            main.Offset(XOffset, YOffset);
            // The index, if any, is drawn at this element's own origin; its offsets were set
            // relative to it in Measure.
            Index?.Draw(callContext, main, dc);
            base.Draw(callContext, location, dc);
        }

        /// <summary>
        /// The children are copied and assigned through the setters, so each copy gets the new root
        /// as its parent. A null index stays null.
        /// </summary>
        public override IMathTreeElement Copy()
        {
            return new MathRoot
                         {
                             Index = Index?.Copy(),
                             Radicand = Radicand.Copy()
                         };
        }

        /// <summary>
        /// The index is hit-tested first, and the base then tries the radicand.
        /// </summary>
        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            var result = index == null ? CommandResult.False : index.HandleMouseDown(point, arguments);
            if (result.Handled)
            {
                return result;
            }
            return base.HandleMouseDown(point, arguments);
        }
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            CommandResult result;
            if (handleCommandInSubtree(e => e.HandleTextInput(text, arguments), arguments, out result))
            {
                return result;
            }

            return base.HandleTextInput(text, arguments);
        }
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }
            // Inside the root the caret crosses between the parts. Left from the start of the
            // radicand goes to the end of the index, and right from the end of the index goes to
            // the start of the radicand.
            if (arguments.End.MathTreeElement == Radicand)
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before && Index != null)
                    {
                        arguments.Selection.SetSelection(Index, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
            }
            else if (arguments.End.MathTreeElement == Index)
            {
                if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.Selection.SetSelection(Radicand, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
            }
            else if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        // Entering the root from outside: from the right, the caret lands at the
                        // end of the radicand; from the left, at the start of the index (of the
                        // radicand when there is no index).
                        arguments.SetSelection(Radicand, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(index ?? Radicand, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
            }
            // Commands not handled by the navigation above are offered to the index and radicand,
            // then to the base.
            CommandResult result;
            if (handleCommandInSubtree(e => e.HandleCommand(command, arguments), arguments, out result))
            {
                return result;
            }

            return base.HandleCommand(command, arguments);
        }

        /// <summary>
        /// Offers the call to the index, then to the radicand, and reports whether either handled
        /// it. An edit result whose original is that child replaces the child with the result's
        /// element, and null there empties the slot. When the index ends up null, the caret moves
        /// after the radicand and a new edit result names this root as original and the radicand as
        /// replacement. A parent using the same pattern then replaces the whole root with its
        /// radicand.
        /// </summary>
        private bool handleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, HandleArguments arguments, out CommandResult commandResult)
        {
            commandResult = null;
            // Without an index, the False result counts as unhandled, so control falls through to
            // the radicand.
            var result = Index == null ? CommandResult.False : func(Index);
            if (result.Handled)
            {
                var edit = result as EditCommandResult;
                if (edit != null)
                {
                    if (edit.OriginalElement == index)
                    {
                        if (edit.Element != index)
                        {
                            Index = edit.Element;
                        }
                    }
                }
                if (Index == null)
                {
                    arguments.SetSelection(Radicand, CaretLocations.After);
                    commandResult = new EditCommandResult(true, Radicand, this);
                }
                else
                {
                    commandResult = result;
                }
                
                return true;
            }

            var result2 = func(Radicand);
            if (result2.Handled)
            {
                var edit = result2 as EditCommandResult;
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
                // The radicand is gone, so the index is offered as this root's replacement, with
                // the caret after it.
                if (Radicand == null)
                {
                    arguments.SetSelection(Index, CaretLocations.After);
                    commandResult = new EditCommandResult(true, Index, this);
                }
                else
                {
                    commandResult = result2;
                }
                return true;
            }
            return false;
        }

        public override IXmlElement SaveMathML()
        {
            // MathML's mroot takes the base first and the index second. A missing part is written
            // as the empty-leaf placeholder, so the element always has two children.
            var xml = new XmlElement("mroot");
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
            IXmlElement indexElement;
            if (Index == null)
            {
                indexElement = Leaf.EmptyLeafMathML;
            }
            else
            {
                indexElement = Index.SaveMathML();
            }
            xml.Add(indexElement);
            return xml;
        }
        
        public override List<IMathTreeElement> GetElements()
        {
            // The index's elements are appended after the base list (this root, the radical, the
            // radicand), so the index comes last even though it is drawn first.
            var l = base.GetElements();

            var index = Index;
            if(index != null)
            {
                l.AddRange(index.GetElements());
            }
            return l;
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitMathRoot(this, args);
        }

        /// <summary>
        /// As in GetElements, a missing index is skipped; the radicand is not checked for null.
        /// </summary>
        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            Radicand.DeepWalk(visitor);
            Index?.DeepWalk(visitor);
        }
    }
}
