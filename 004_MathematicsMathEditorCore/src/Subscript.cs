/*
 * Lays out a base with an index set to its lower right and routes editing between these two
 * children. The Base and Index setters keep the children's Parent links in step and raise the
 * change notification. Measure sizes both children and offsets the index so it overlaps the lower
 * part of the base. HandleCommand moves the caret across the base–index boundary.
 * HandleCommandInSubtree offers commands to the base and then the index, and replaces the whole
 * subscript with the surviving child when one of them is deleted.
 */
namespace Mathematics.MathEditor.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents subscript element.
    /// </summary>
    public class Subscript : MathTreeElement
    {
        #region Fields

        /// <summary>
        /// Backing field for Base; the class reads it directly in several places, where it holds
        /// the same element as Base.
        /// </summary>
        private IMathTreeElement baseElement;

        private IMathTreeElement index;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Subscript"/> class.
        /// </summary>
        public Subscript()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Subscript"/> class.
        /// </summary>
        /// <param name="baseElement">The base.</param>
        /// <param name="index">The index.</param>
        public Subscript(IMathTreeElement baseElement, IMathTreeElement index)
        {
            // Assigning through the properties rather than the fields gives both children this
            // subscript as Parent.
            this.Base = baseElement;
            this.Index = index;
        }

        #endregion

        #region Public Properties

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

        /// <summary>
        /// Gets or sets base.
        /// </summary>
        /// <value>Base element.</value>
        public IMathTreeElement Base
        {
            get
            {
                return this.baseElement;
            }

            set
            {
                // Reassigning the same element does nothing. Otherwise the old base is detached
                // only if it still names this subscript as Parent, the new one is attached, and a
                // change is raised; null is accepted and leaves no base.
                if (!ReferenceEquals(this.baseElement, value))
                {
                    if (this.baseElement != null && ReferenceEquals(this.baseElement.Parent, this))
                    {
                        this.baseElement.Parent = null;
                    }

                    this.baseElement = value;
                    if (value != null)
                    {
                        value.Parent = this;
                    }

                    this.RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets index.
        /// </summary>
        /// <value>Index element.</value>
        public IMathTreeElement Index
        {
            get
            {
                return this.index;
            }

            set
            {
                // Follows the same rules as the Base setter, applied to the index.
                if (!ReferenceEquals(this.index, value))
                {
                    if (this.index != null && ReferenceEquals(this.index.Parent, this))
                    {
                        this.index.Parent = null;
                    }

                    this.index = value;
                    if (value != null)
                    {
                        value.Parent = this;
                    }

                    this.RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating is this element filled.
        /// </summary>
        public override bool IsFilled
        {
            get
            {
                // The subscript is filled only when both the base and the index are filled.
                if (!this.baseElement.IsFilled)
                {
                    return false;
                }

                if (!this.index.IsFilled)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Copies element.
        /// </summary>
        /// <returns>
        /// Element copy.
        /// </returns>
        public override IMathTreeElement Copy()
        {
            // Each part that is present is deep-copied through the setters, so the copies get the
            // new subscript as Parent; a missing part stays null in the copy.
            var result = new Subscript();

            if (this.Base != null)
            {
                result.Base = this.Base.Copy();
            }

            if (this.Index != null)
            {
                result.Index = this.Index.Copy();
            }

            return result;
        }

        /// <summary>
        /// Measures size of the element.
        /// </summary>
        public override void Measure(CallContext callContext)
        {
            // Both children are measured first because the placement below uses their sizes.
            this.Base.Measure(callContext);
            this.Index.Measure(callContext);

            // The index is lowered so that its top sits indexLevel above the bottom of the base.
            // indexLevel is a third of the index height or a fifth of the base height, whichever
            // is smaller. For a base 30 high and an index 12 high, indexLevel is min(4, 6) = 4 and
            // the index top is at 26.
            var indexLevel = Math.Min(this.Index.Size.Height / 3, this.baseElement.Size.Height / 5);
            var indexTop = this.Base.Size.Height - indexLevel;

            this.Base.YOffset = 0;
            this.Index.YOffset = indexTop;

            this.Base.XOffset = 0;
            // The index starts right where the base ends horizontally.
            this.Index.XOffset = this.baseElement.Size.Width;

            // Width is the two widths side by side; height is both heights less the overlap, 30 +
            // 12 - 4 = 38 in the example above.
            this.Size = new Size(this.Base.Size.Width + this.Index.Size.Width, this.baseElement.Size.Height + this.index.Size.Height - indexLevel);
            // The middle line is the base's, since the base sits at the top with YOffset 0.
            this.MiddleLine = this.Base.MiddleLine + this.Base.YOffset;
        }

        /// <summary>
        /// Draws element.
        /// </summary>
        /// <param name="location">Location of top left angle of bounding rectangle.</param>
        /// <param name="dc">Specificed render target.</param>
        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            // Base and index receive the same origin, shifted by the subscript's own offsets.
            var childLocation = new Point(location.X, location.Y);
            childLocation.Offset(this.XOffset, this.YOffset);
            this.Base.Draw(callContext, childLocation, dc);
            this.Index.Draw(callContext, childLocation, dc);
        }

        /// <summary>
        /// Executes editing command.
        /// </summary>
        /// <param name="command">Command to be excecuted.</param>
        /// <param name="arguments">Command arguments.</param>
        /// <returns>
        /// Result of command execution.
        /// </returns>
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            // Invalid arguments fail the command before any navigation.
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }
            // With the caret on the subscript itself, NavigateLeft from after it enters after the
            // index, and NavigateRight from before it enters before the base.
            if (ReferenceEquals(arguments.End.MathTreeElement, this))
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.SetSelection(this.Index, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(this.Base, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
            }

            // From the index, NavigateLeft at its start goes to after the base, and NavigateRight
            // at its end leaves the subscript to after it.
            if (ReferenceEquals(arguments.End.MathTreeElement, this.Index))
            {
                if (command == MathEditorCommands.NavigateLeft)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(this.baseElement, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.SetSelection(this, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
            }
            // From the base, NavigateRight at its end crosses to before the index.
            if (ReferenceEquals(arguments.End.MathTreeElement, this.baseElement))
            {
                if (command == MathEditorCommands.NavigateRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.SetSelection(this.Index, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateLeft)
                {
                    // NavigateLeft at the start of the base selects before the subscript but does
                    // not return, so the command is still offered to the children and then to the
                    // base class.
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.SetSelection(this, CaretLocations.Before);
                    }
                }
            }

            CommandResult subTreeCommandResult;
            // The command goes to the children only when none of the navigation rules above
            // returned.
            if (this.HandleCommandInSubtree(e => e.HandleCommand(command, arguments), command, arguments, out subTreeCommandResult))
            {
                return subTreeCommandResult;
            }

            return base.HandleCommand(command, arguments);
        }

        /// <summary>
        /// Executes text input command.
        /// </summary>
        /// <param name="text">Typed text.</param>
        /// <param name="arguments">Command arguments.</param>
        /// <returns>
        /// Result of command execution.
        /// </returns>
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            CommandResult subTreeCommandResult;
            // Text input has no command, so None is passed; a deleted base therefore leaves the
            // caret after the index rather than before it.
            if (this.HandleCommandInSubtree(e => e.HandleTextInput(text, arguments), MathEditorCommands.None, arguments, out subTreeCommandResult))
            {
                return subTreeCommandResult;
            }

            return base.HandleTextInput(text, arguments);
        }

        #endregion
        /// <summary>
        /// Gets all elements.
        /// </summary>
        /// <returns>
        /// List of all elements.
        /// </returns>
        public override List<IMathTreeElement> GetElements()
        {
            // Pre-order: the subscript comes first, then everything in the base, then everything
            // in the index.
            var list = new List<IMathTreeElement>(){this};
            list.AddRange(this.baseElement.GetElements());
            list.AddRange(this.index.GetElements());
            return list;
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitSubscript(this, args);
        }

        /// <summary>
        /// Walks the base before the index, the same order used by GetElements and SaveMathML.
        /// </summary>
        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            this.Base.DeepWalk(visitor);
            this.Index.DeepWalk(visitor);
        }

        /// <summary>
        /// Executes mouse click at a specified point.
        /// </summary>
        /// <param name="point">Point where mouse was clicked in element local coordinates.</param>
        /// <param name="arguments">Command arguments.</param>
        /// <returns>
        /// Result of command execution.
        /// </returns>
        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            // The base gets the first chance at the click, then the index, then the base class.
            var res = this.baseElement.HandleMouseDown(point, arguments);
            if (res.Handled)
            {
                return res;
            }
            res = this.index.HandleMouseDown(point, arguments);
            if (res.Handled)
            {
                return res;
            }
            return base.HandleMouseDown(point, arguments);
        }

        #region Methods

        /// <summary>
        /// Returns true when the base or the index handled func, with commandResult set. The index
        /// is tried only when the base did not handle it, and a false return leaves commandResult
        /// null.
        /// </summary>
        private bool HandleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, MathEditorCommands command, HandleArguments arguments, out CommandResult commandResult)
        {
            commandResult = null;

            var baseCommandResult = func(this.baseElement);
            if (baseCommandResult.Handled)
            {
                var editCommandResult = baseCommandResult as EditCommandResult;
                // A handled EditCommandResult that names the base as OriginalElement with a
                // different Element replaces the base through the setter, which fixes the Parent
                // links; a null Element removes the base.
                if (editCommandResult != null && ReferenceEquals(editCommandResult.OriginalElement, this.Base) && ReferenceEquals(editCommandResult.Element, this.Base) == false)
                {
                    this.Base = editCommandResult.Element;
                }

                // if base was deleted
                if (this.baseElement == null)
                {
                    // With the base gone, the caret moves into the index, before it for Delete and
                    // after it otherwise. The index is reported as this subscript's replacement so
                    // the parent swaps it in.
                    arguments.SetSelection(this.Index, command == MathEditorCommands.Delete ? CaretLocations.Before : CaretLocations.After);
                    commandResult = new EditCommandResult(true, this.Index, this);
                }
                else
                {
                    commandResult = baseCommandResult;
                }

                return true;
            }

            var indexResult = func(this.index);
            if (indexResult.Handled)
            {
                var editCommandResult = indexResult as EditCommandResult;
                if (editCommandResult != null && ReferenceEquals(editCommandResult.OriginalElement, this.Index) && ReferenceEquals(editCommandResult.Element, this.Index) == false)
                {
                    this.Index = editCommandResult.Element;
                }

                // With the index gone, the caret goes after the base and the base replaces the
                // subscript.
                if (this.Index == null)
                {
                    arguments.SetSelection(this.baseElement, CaretLocations.After);
                    commandResult = new EditCommandResult(true, this.baseElement, this);
                }
                else
                {
                    commandResult = indexResult;
                }

                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// msub takes the base first and the index second, matching the order of the two children
        /// here.
        /// </summary>
        public override IXmlElement SaveMathML()
        {
            var element = new XmlElement("msub");

            var b = this.Base.SaveMathML();
            element.Add(b);

            var i = this.Index.SaveMathML();
            element.Add(i);

            return element;
        }
    }
}
