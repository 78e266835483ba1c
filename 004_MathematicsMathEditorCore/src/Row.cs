/*
 * Holds an ordered, observable list of child elements laid out left to right, and most editing
 * passes through it. Every change to Elements fires a handler that points each child's Parent at
 * this row and raises the row's change notification. Commands, text input and paste go to the
 * children in order first. When a child reports that it was replaced or removed,
 * handleCommandInSubtree splices the result into Elements and collapses the row when it ends up
 * with zero or one child. Measure positions the children and, for the root row only, wraps them
 * onto new lines when a maximum width is set.
 */
namespace Mathematics.MathEditor.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using Mathematics.MathEditor.Core.Properties;

    /// <summary>
    /// Represents a horizontal idiom element.
    /// </summary>
    public class Row : MathTreeElement
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Row"/> class.
        /// </summary>
        public Row()
        {
            // Elements is created before the handler is attached, so every later Add, Remove or
            // replace, including those made by the constructor below, passes through
            // Elements_CollectionChanged and sets the child's Parent.
            this.Elements = new ObservableCollection<IMathTreeElement>();
            this.Elements.CollectionChanged += this.Elements_CollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Row"/> class.
        /// </summary>
        /// <param name="elements">The elements.</param>
        public Row(params IMathTreeElement[] elements) : this()
        {
            // A null array or null entries are skipped, so new Row(a, null, b) holds only a and b.
            if (elements != null)
            {
                foreach (var element in elements)
                {
                    if (element != null)
                    {
                        this.Elements.Add(element);
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the element is filled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is filled; otherwise, <c>false</c>.
        /// </value>
        public override bool IsFilled
        {
            get
            {
                // The row is filled only when every child is filled; an empty row has nothing to
                // fail and counts as filled.
                for (var i = 0; i < this.Elements.Count; i++)
                {
                    if (!this.Elements[i].IsFilled)
                    {
                        return false;
                    }
                }

                return true;
            }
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

        /// <summary>
        /// Gets the elements.
        /// </summary>
        /// <value>The elements.</value>
        public ObservableCollection<IMathTreeElement> Elements { get; private set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets a value indicating whether to allow the nested rows.
        /// </summary>
        protected virtual bool AllowNestedRow
        {
            get
            {
                // With false, a child replaced by an element of exactly this row type is merged
                // into this row instead of nested; see handleCommandInSubtree.
                return false;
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
            // Deep copy: each child is copied with its own Copy and added to a fresh row, whose
            // handler makes the copies its children.
            var result = new Row();
            foreach (var element in this.Elements)
            {
                result.Elements.Add(element.Copy());
            }

            return result;
        }

        /// <summary>
        /// Delete specified element.
        /// </summary>
        /// <param name="element">the element to delete</param>
        /// <returns>
        /// A copy of this element with specified element removed.
        /// </returns>
        public override IMathTreeElement Delete(IMathTreeElement element)
        {
            // The element is first looked for among the direct children, and the deletion is
            // passed down to every child only when it is not one of them. A child whose Delete
            // returns null is removed, and a child that returns a different object is replaced by
            // it in place.
            if (!this.Elements.Remove(element))
            {
                for (var i = 0; i < this.Elements.Count; i++)
                {
                    var subTreeElement = this.Elements[i];
                    var newSubTreeElement = subTreeElement.Delete(element);
                    if (newSubTreeElement == null)
                    {
                        this.Elements.RemoveAt(i);
                    }
                    else
                    {
                        if (!ReferenceEquals(newSubTreeElement, subTreeElement))
                        {
                            this.Elements[i] = newSubTreeElement;
                        }
                    }
                }
            }

            // A row left with no children returns null so the caller can remove the row itself,
            // the same way this method removes its own children above.
            if (this.Elements.Count == 0)
            {
                return null;
            }

            return base.Delete(element);
        }

        /// <summary>
        /// Measures size of the element.
        /// </summary>
        public override void Measure(CallContext callContext)
        {
            // Children are placed on lines left to right. x is the running offset within the
            // current line, y is the top of the current line, and width and height are the size
            // accumulated over all lines.
            double width = 0;
            double height = 0;
            var x = 0d;
            var y = 0d;

            var maxHeightBelowMiddleOnLine = 0d;
            var maxMiddleLineOnLine = 0d;
            var lineElements = new List<IMathTreeElement>();

            var lineFilled = false;
            // Every child is measured before layout because wrapping looks ahead at the next
            // child's size. OrderBy is stable, so the other children keep their order and all
            // parentheses are measured after them.
            foreach (var child in this.Elements.OrderBy(e => e is LeftParenthesis || e is RightParenthesis).ToList())
            {
                child.Measure(callContext);
            }

            for (int ii = 0; ii < this.Elements.Count; ii++)
            {
                var child = this.Elements[ii];
                // The first child on each line loses its left margin: its width shrinks by
                // Margin.Left and the margin is set to zero on the child itself.
                if (lineElements.Count == 0)
                {
                    if (child.Margin != null)
                    {
                        child.Size = new Size(child.Size.Width - child.Margin.Left, child.Size.Height);
                        child.Margin.Left = 0;
                    }
                }

                var trimMargin = false;
                if (this.Elements.Count > ii + 1)
                {
                    var nextChild = this.Elements[ii + 1];
                    // Wrapping applies only to the root row with a positive MaxWidth. The line
                    // breaks after this child when the line so far plus this child plus the next
                    // would reach the limit. For example, MaxWidth 100, x 60, child 25 and next 20
                    // give 105, so the line ends here and this child loses its right margin.
                    if (callContext.MaxWidth > 0 && callContext.MaxWidth <= x + child.Size.Width + nextChild.Size.Width && Parent == null)
                    {
                        trimMargin = true;
                        if (trimMargin && child.Margin != null)
                        {
                            child.Size = new Size(child.Size.Width - child.Margin.Right, child.Size.Height);
                            child.Margin.Right = 0;
                        }
                    }
                }

                child.XOffset = x;
                x += child.Size.Width;
                if (child.MiddleLine > maxMiddleLineOnLine)
                {
                    maxMiddleLineOnLine = child.MiddleLine;
                }

                var heightBelowMiddle = child.Size.Height - child.MiddleLine;
                if (heightBelowMiddle > maxHeightBelowMiddleOnLine)
                {
                    maxHeightBelowMiddleOnLine = heightBelowMiddle;
                }

                lineElements.Add(child);
                var isLastChild = this.Elements.LastOrDefault() == child;

                if (trimMargin || isLastChild)
                {
                    // A line is as tall as its highest part above the middle line plus its deepest
                    // part below it; a wrapped line also adds Init.LineIndent as spacing before
                    // the next line.
                    var newLineHeight = maxMiddleLineOnLine + maxHeightBelowMiddleOnLine;
                    if (trimMargin)
                    {
                        newLineHeight += Init.LineIndent;
                    }

                    height += newLineHeight;
                    // The row is as wide as its widest line.
                    var newWidth = lineElements.Sum(e => e.Size.Width);
                    if (newWidth > width)
                    {
                        width = newWidth;
                    }

                    foreach (var lineElement in lineElements)
                    {
                        // Middle lines are aligned: a child with MiddleLine 4 on a line whose
                        // largest MiddleLine is 10 gets YOffset y + 6.
                        lineElement.YOffset = y + (maxMiddleLineOnLine - lineElement.MiddleLine);
                    }

                    // After a break the running values restart for the next line. The last line is
                    // never reset, so its maxMiddleLineOnLine remains for MiddleLine below.
                    if (trimMargin)
                    {
                        x = 0;
                        maxMiddleLineOnLine = 0;
                        maxHeightBelowMiddleOnLine = 0;
                        y += newLineHeight;
                        lineElements.Clear();
                        lineFilled = true;
                    }
                }
            }

            Size = new Size(width, height);
            // A row that wrapped at least once is centred vertically at half its height; a
            // single-line row uses its line's middle line.
            MiddleLine = lineFilled ? height / 2 : maxMiddleLineOnLine;
        }

        /// <summary>
        /// Draws element.
        /// </summary>
        /// <param name="callContext">Call Context.</param>
        /// <param name="location">Location of top left angle of bounding rectangle.</param>
        /// <param name="dc">Specificed render target.</param>
        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            // Every child receives the same origin, shifted by the row's own offsets; elements
            // such as this row and Subscript add their own XOffset and YOffset to it, which is how
            // the positions from Measure take effect.
            var childLocation = new Point(location.X, location.Y);
            childLocation.Offset(this.XOffset, this.YOffset);

            foreach (var element in this.Elements)
            {
                element.Draw(callContext, childLocation, dc);
            }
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
            // Invalid arguments end the command before any selection change or child is involved.
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }

            // These boundary checks only adjust the selection and do not return, so the command
            // still goes through the steps below. Leaving the first child to the left puts the
            // caret before the row, and leaving the last child to the right puts it after the row.
            if (ReferenceEquals(arguments.End.MathTreeElement, this.Elements.FirstOrDefault()))
            {
                if (command == MathEditorCommands.NavigateLeft && arguments.End.CaretLocation == CaretLocations.Before)
                {
                    arguments.Selection.SetSelection(this, CaretLocations.Before);
                }
            }
            else if (ReferenceEquals(arguments.End.MathTreeElement, this.Elements.LastOrDefault()))
            {
                if (command == MathEditorCommands.NavigateRight && arguments.End.CaretLocation == CaretLocations.After)
                {
                    arguments.Selection.SetSelection(this, CaretLocations.After);
                }
            }
            else if (ReferenceEquals(arguments.End.MathTreeElement, this))
            {
                // A caret on the row itself is moved into it: After goes to after the last child,
                // and Before goes to before the first.
                if (arguments.End.CaretLocation == CaretLocations.After)
                {
                    arguments.SetSelection(this.Elements.LastOrDefault(), CaretLocations.After);
                }

                if (arguments.End.CaretLocation == CaretLocations.Before)
                {
                    arguments.SetSelection(this.Elements.FirstOrDefault(), CaretLocations.Before);
                }
            }

            // SELECTED
            if (arguments.Selection.IsRangeSelected)
            {
                // A range selection running from the first child to the last, in either direction,
                // covers the whole row.
                var endIndex = this.Elements.IndexOf(arguments.Selection.End.MathTreeElement);
                if (endIndex >= 0)
                {
                    var startIndex = this.Elements.IndexOf(arguments.Selection.Start.MathTreeElement);
                    if (startIndex >= 0)
                    {
                        if (startIndex != endIndex)
                        {
                            var lowerIndex = Math.Min(startIndex, endIndex);
                            var higherIndex = Math.Max(startIndex, endIndex);
                            if (lowerIndex == 0 && higherIndex == this.Elements.Count - 1)
                            {
                                var whole = (IMathTreeElement)this;

                                // InsertDivision on a whole-row selection makes the row the
                                // numerator of a new Fraction with an empty Leaf denominator and
                                // puts the caret after that leaf. The fraction is reported as this
                                // row's replacement so the parent swaps it in.
                                if (command == MathEditorCommands.InsertDivision)
                                {
                                    var numerator = whole;
                                    var fraction = new Fraction();
                                    fraction.Numerator = numerator;
                                    fraction.Denominator = new Leaf();

                                    arguments.Selection.SetSelection(fraction.Denominator, CaretLocations.After);

                                    var newValue = fraction;
                                    return new EditCommandResult(true, newValue, this);
                                }
                            }
                        }
                    }
                }
            }

            // A null result here means parenthesis wrapping did not apply.
            var parenthesesResult = this.HandleParenthesisEditing(command, arguments);
            if (parenthesesResult != null && parenthesesResult.Handled)
            {
                return parenthesesResult;
            }

            CommandResult subTreeCommandResult;
            // The children get the command next; the first one that handles it ends the search,
            // and any replacement has already been applied by handleCommandInSubtree.
            if (this.handleCommandInSubtree(e => e.HandleCommand(command, arguments), arguments, out subTreeCommandResult))
            {
                return subTreeCommandResult;
            }

            var result = base.HandleCommand(command, arguments);
            // When nothing handled MoveLeft or MoveRight during a range selection, the selection
            // end is extended to the neighbouring child in this row. At either end of the row
            // nothing moves and the base result is returned.
            if (!result.Handled && arguments.Selection.IsRangeSelected)
            {
                var index = this.Elements.IndexOf(arguments.Selection.End.MathTreeElement);
                if (index >= 0)
                {
                    if (command == MathEditorCommands.MoveLeft)
                    {
                        var newIndex = index - 1;

                        if (newIndex >= 0)
                        {
                            var lookupElement = this.Elements[newIndex];
                            if (lookupElement is Leaf)
                            {
                                // Moving left into a Leaf puts the end one position before its
                                // last character, for example offset 2 for a leaf with value abc;
                                // a null value is treated as empty.
                                var value = ((Leaf)lookupElement).Value ?? string.Empty;
                                arguments.MoveEnd(lookupElement, value.Length - 1);
                            }
                            else
                            {
                                arguments.MoveEnd(lookupElement, CaretLocations.Before);
                            }

                            return CommandResult.True;
                        }
                    }
                    else if (command == MathEditorCommands.MoveRight)
                    {
                        var newIndex = index + 1;
                        if (newIndex < this.Elements.Count)
                        {
                            var lookupElement = this.Elements[newIndex];

                            if (lookupElement is Leaf)
                            {
                                // Moving right into a Leaf puts the end at offset 1, after its
                                // first character.
                                arguments.MoveEnd(lookupElement, 1);
                            }
                            else
                            {
                                arguments.MoveEnd(lookupElement, CaretLocations.After);
                            }

                            return CommandResult.True;
                        }
                    }
                }
            }

            return result;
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
            // Text goes to the children first. Only when none takes it and the caret sits after
            // the row itself is a new Leaf holding the text appended as the last child, with the
            // caret placed after it.
            if (this.handleCommandInSubtree(e => e.HandleTextInput(text, arguments), arguments, out subTreeCommandResult))
            {
                return subTreeCommandResult;
            }

            if (ReferenceEquals(arguments.End.MathTreeElement, this) && arguments.End.CaretLocation == CaretLocations.After)
            {
                var newElement = new Leaf(text);
                this.Elements.Add(newElement);
                arguments.SetSelection(newElement, CaretLocations.After);
                return new CommandResult(true);
            }

            return base.HandleTextInput(text, arguments);
        }

        /// <summary>
        /// Pastes specified element.
        /// </summary>
        /// <param name="element">the element to paste</param>
        /// <param name="arguments">
        /// Operation arguments
        /// </param>
        /// <returns>
        /// A copy of this element with specified element pasted.
        /// </returns>
        public override CommandResult Paste(IMathTreeElement element, HandleArguments arguments)
        {
            CommandResult subTreeCommandResult;
            // Follows the same order as HandleTextInput: children first, then an append of the
            // pasted element when the caret is after the row. The element is added as given, so it
            // becomes this row's child through the collection handler.
            if (this.handleCommandInSubtree(e => e.Paste(element, arguments), arguments, out subTreeCommandResult))
            {
                return subTreeCommandResult;
            }

            if (ReferenceEquals(arguments.End.MathTreeElement, this) && arguments.End.CaretLocation == CaretLocations.After)
            {
                this.Elements.Add(element);
                arguments.SetSelection(element, CaretLocations.After);
                return new CommandResult(true);
            }

            return base.Paste(element, arguments);
        }

        /// <summary>
        /// Returns text presentation of element.
        /// </summary>
        /// <returns>
        /// Text presentation of element.
        /// </returns>
        public override string ToString()
        {
            // Concatenates the children's ToString results with no separator.
            var result = new StringBuilder();
            for (var i = 0; i < this.Elements.Count; i++)
            {
                var element = this.Elements[i];
                result.Append(element);
            }

            return result.ToString();
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitRow(this, args);
        }

        /// <summary>
        /// Pre-order flattening: the row itself comes first, then each child's GetElements in
        /// order.
        /// </summary>
        public override List<IMathTreeElement> GetElements()
        {
            var list = new List<IMathTreeElement>() { this };
            foreach (var element in this.Elements)
            {
                list.AddRange(element.GetElements());
            }

            return list;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Descends into each child in collection order.
        /// </summary>
        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
            foreach (var element in this.Elements)
            {
                element.DeepWalk(visitor);
            }
        }

        #endregion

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
            // Children are tried in order and the first that handles the click wins; the row
            // handles it itself only when none does.
            foreach (var subElement in this.Elements)
            {
                var res = subElement.HandleMouseDown(point, arguments);
                if (res.Handled)
                {
                    return res;
                }
            }

            return base.HandleMouseDown(point, arguments);
        }

        #region Methods

        /// <summary>
        /// Offers func to each child in order and stops at the first that reports Handled,
        /// returning true. False means no child took it, and commandResult stays null.
        /// </summary>
        private bool handleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, HandleArguments arguments, out CommandResult commandResult)
        {
            commandResult = null;
            for (var i = 0; i < this.Elements.Count; i++)
            {
                var subTreeElement = this.Elements[i];
                var subTreeCommandResult = func(subTreeElement);
                if (subTreeCommandResult.Handled)
                {
                    var editCommandResult = subTreeCommandResult as EditCommandResult;
                    // An EditCommandResult whose OriginalElement is this child and whose Element
                    // differs means the child must be replaced, or removed when Element is null.
                    if (editCommandResult != null &&
                        ReferenceEquals(editCommandResult.OriginalElement, subTreeElement) &&
                        ReferenceEquals(editCommandResult.Element, subTreeElement) == false)
                    {
                        // this expression was expanded with external element. check containment rules
                        if (!this.AllowNestedRow && editCommandResult.Element != null && editCommandResult.Element.GetType() == this.GetType())
                        {
                            // merge nested expressions
                            var nestedExpression = (Row)editCommandResult.Element;
                            // The merge compares exact types, so a SystemAnd replacing a child of
                            // a plain Row is nested, not merged. Inserting the nested children
                            // from last to first at i keeps their order: children [a, X, d], with
                            // X replaced by a row [b, c], become [a, d], then [a, c, d], then [a,
                            // b, c, d].
                            this.Elements.RemoveAt(i);
                            for (var j = nestedExpression.Elements.Count - 1; j >= 0; j--)
                            {
                                this.Elements.Insert(i, nestedExpression.Elements[j]);
                            }
                        }
                        else
                        {
                            if (editCommandResult.Element == null)
                            {
                                // delete this element and set selection to previous element
                                var newIndex = i > 0 ? i - 1 : 0;
                                // For a removed child at i, the caret goes after the previous
                                // child; when i was 0, it goes before the child that moved into
                                // position 0. If the row is now empty, no selection is set.
                                this.Elements.RemoveAt(i);
                                if (newIndex < this.Elements.Count)
                                {
                                    var caretLocation = CaretLocations.After;
                                    if (i == 0)
                                    {
                                        caretLocation = CaretLocations.Before;
                                    }
                                    arguments.SetSelection(this.Elements[newIndex], caretLocation);
                                }
                            }
                            else
                            {
                                // Replacing by index raises the collection event, which clears the
                                // old child's Parent and sets the new one's.
                                this.Elements[i] = editCommandResult.Element;
                            }
                        }
                    }

                    // After any handled child the row checks its own size. An empty row reports
                    // itself removed, and a row with one child reports that child as its
                    // replacement so the parent unwraps it. Otherwise the child's result is passed
                    // up unchanged.
                    if (this.Elements.Count == 0)
                    {
                        commandResult = new EditCommandResult(true, null, this);
                    }
                    else if (this.Elements.Count == 1)
                    {
                        commandResult = new EditCommandResult(true, this.Elements[0], this);
                    }
                    else
                    {
                        commandResult = subTreeCommandResult;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an EditCommandResult that wraps the whole row in a fraction, or null when the
        /// command does not apply, which the caller treats as not handled.
        /// </summary>
        private CommandResult HandleParenthesisEditing(MathEditorCommands command, HandleArguments arguments)
        {
            // Only InsertDivision with a plain caret, not a range, is handled.
            if (arguments.Selection.IsRangeSelected)
            {
                // Not interested in range selections
                return null;
            }

            if (command != MathEditorCommands.InsertDivision)
            {
                return null;
            }

            // get inserted parantheses and
            for (var i = 0; i < this.Elements.Count; i++)
            {
                var element = this.Elements[i];
                // Only the child holding the caret matters.
                if (ReferenceEquals(arguments.End.MathTreeElement, element))
                {
                    var isStart = false;
                    var rightParenthesis = element as RightParenthesis;
                    LeftParenthesis leftParenthesis;

                    // With the caret after a right parenthesis, the matching left one is looked
                    // up. With the caret before a left parenthesis, the matching right one is
                    // looked up, and isStart records that the caret was at the opening side.
                    if (rightParenthesis != null && arguments.Selection.End.CaretLocation == CaretLocations.After)
                    {
                        leftParenthesis = rightParenthesis.FindLeftParenthesis();
                    }
                    else
                    {
                        leftParenthesis = element as LeftParenthesis;
                        if (leftParenthesis != null && arguments.Selection.End.CaretLocation == CaretLocations.Before)
                        {
                            rightParenthesis = leftParenthesis.FindRightParenthesis();
                            isStart = true;
                        }
                    }

                    if (leftParenthesis != null && rightParenthesis != null)
                    {
                        var leftIndex = this.Elements.IndexOf(leftParenthesis);
                        var rightIndex = this.Elements.IndexOf(rightParenthesis);

                        // The pair must enclose the whole row, with the left one at index 0 and
                        // the right one last; a partner outside this row has index -1 and fails
                        // the test.
                        if (leftIndex == 0 && rightIndex == this.Elements.Count - 1)
                        {
                            var leaf = new Leaf();
                            Fraction result;
                            // At the opening side the new empty Leaf becomes the numerator and the
                            // row the denominator; at the closing side the row is the numerator.
                            // In both cases the caret is placed after the empty leaf.
                            if (isStart)
                            {
                                result = new Fraction(leaf, this);
                            }
                            else
                            {
                                result = new Fraction(this, leaf);
                            }

                            arguments.Selection.SetSelection(leaf, CaretLocations.After);
                            return new EditCommandResult(true, result, this);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handles collection changed event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void Elements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    var child = e.OldItems[i] as IMathTreeElement;
                    // A removed child loses its Parent only if it still points here, so a child
                    // already moved under another element keeps its new parent.
                    if (child != null && ReferenceEquals(child.Parent, this))
                    {
                        child.Parent = null;
                    }
                }
            }

            // Added items, including the new item of a replace, get this row as Parent.
            if (e.NewItems != null)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    var child = e.NewItems[i] as IMathTreeElement;
                    if (child != null)
                    {
                        child.Parent = this;
                    }
                }
            }

            // Raised once per collection change, after all parent links are updated.
            this.RaiseChanged();
        }
        #endregion

        /// <summary>
        /// Writes an mrow containing each child's MathML in collection order.
        /// </summary>
        public override IXmlElement SaveMathML()
        {
            var element = new XmlElement("mrow");
            foreach (var e in this.Elements)
            {
                var x = e.SaveMathML();
                element.Add(x);
            }

            return element;
        }
    }
}
