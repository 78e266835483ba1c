/*
 * Base class for nodes of an editable math expression tree. Styling (foreground, background, font
 * size, font family) and read-only state fall back to the parent chain when not set locally, and
 * index positions get smaller fonts. Keyboard, text, paste and mouse input are handled only by the
 * element holding the selection end. Edits do not change the parent; they return an
 * EditCommandResult that pairs a new element, often a Row built around this one, with this
 * element. Commands this element cannot use are re-dispatched from the root to a neighbour. Change
 * notifications bubble up to the root, and Measure and Draw report sizes and drawing through an
 * optional listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mathematics.MathEditor.Core
{
    public abstract class MathTreeElement : IMathTreeElement
    {
        /// <summary>
        /// Local flag only; the effective value also depends on every ancestor, see IsReadOnly.
        /// </summary>
        private bool isReadOnly;
        private Brush foreground;
        private Brush background;
        /// <summary>
        /// Zero or negative means "not set", so FontSize inherits from the parent.
        /// </summary>
        private double fontSize;
        private FontFamily fontFamily;
        /// <summary>
        /// Created on first use by Properties, so elements with no properties allocate nothing.
        /// </summary>
        private Dictionary<string, object> _properties;

        public virtual IMathTreeElement Parent { get; set; }
        /// <summary>
        /// Climbs from Parent to the topmost ancestor. An element with no parent gets null, not
        /// itself, so only attached elements have a usable Root.
        /// </summary>
        public IMathTreeElement Root
        {
            get
            {
                IMathTreeElement element = this.Parent;
                while (element != null)
                {
                    if (element.Parent == null)
                    {
                        return element;
                    }
                    element = element.Parent;
                }
                return element;
            }
        }

        /// <summary>
        /// True when this element or any ancestor has the flag set, through the recursive parent
        /// check. Clearing the local flag cannot unlock a subtree whose ancestor is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (isReadOnly)
                {
                    return true;
                }
                IMathTreeElement parent = Parent;
                return parent != null && parent.IsReadOnly;
            }
            set => isReadOnly = value;
        }
        public Size Size { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }

        public Thickness Margin { get; set; }

        public double MiddleLine { get; set; }
        /// <summary>
        /// With no own brush and a parent, uses the parent's effective brush, or
        /// Defaults.Foreground if that is null. A parentless element returns its own field, which
        /// may be null. The setter compares colours, so assigning a different brush of the same
        /// colour neither stores it nor raises Changed.
        /// </summary>
        public Brush Foreground { get => foreground == null && Parent != null ? Parent.Foreground ?? Defaults.Foreground : foreground; set {
                if (foreground?.Color != value?.Color)
                {
                    foreground = value;
                    RaiseChanged();
                }
            } }

        /// <summary>
        /// Inherits like Foreground, but the setter compares brush references rather than colours,
        /// so an equal-coloured new brush is stored and raises Changed.
        /// </summary>
        public Brush Background { get => background == null && Parent != null ? Parent.Background ?? Defaults.Background : background; set {
                if (background != value)
                {
                    background = value;
                    RaiseChanged();
                }
            } }
        /// <summary>
        /// Own size if positive. Otherwise the parent-derived size, and a root with no size returns
        /// its raw value, for example 0. Unlike the brush setters, this setter raises no Changed.
        /// </summary>
        public double FontSize { get {
                if (fontSize <= 0 && Parent != null)
                {
                    var size = GetParentFontSize();
                    if (size != null)
                    {
                        return (double)size;
                    }
                }
                return fontSize;
            }
            set=> fontSize = value;
        }

        /// <summary>
        /// Starts from the parent's effective size, using Defaults.FontSize when that is not
        /// positive, and shrinks it once on entering an index. Example: parent 20,
        /// IndexFontSizeDifference 4, this element in an index the parent is not in, gives 16. A
        /// child inside that same index keeps 16, and a deeper separate index shrinks again to 12.
        /// </summary>
        protected double? GetParentFontSize()
        {
            if (Parent == null)
            {
                return null;
            }
            var parentSize = Parent.FontSize;
            double size = parentSize <= 0 ? Defaults.FontSize : parentSize;
            // in index have to decrease font
            if (this.IsInIndex(out var thisIndex))
            {
                // The parent's size was already reduced for this index, so reducing again would
                // shrink the text twice.
                if (Parent.IsInIndex(out var parentIndex) && thisIndex == parentIndex)
                {
                    // parent is in same index as we are, dont decrease
                    return size;
                }
                else
                {
                    // not in the same index, decrease
                    size -= Init.IndexFontSizeDifference;
                }
            }
            return size;
        }

        /// <summary>
        /// Own family, else the parent's, else Defaults.FontFamily; unlike the brushes, a
        /// parentless element also falls back to the default.
        /// </summary>
        public FontFamily FontFamily { get => fontFamily == null ? (Parent != null ? Parent.FontFamily ?? Defaults.FontFamily : Defaults.FontFamily) : fontFamily; set => fontFamily = value; }

        /// <summary>
        /// Lazily allocated dictionary of arbitrary per-element data; SetProperties replaces its
        /// contents.
        /// </summary>
        public Dictionary<string, object> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new Dictionary<string, object>();
                }
                return _properties;
            }
        }
        /// <summary>
        /// Creates a MathML XML string of this element.
        /// </summary>
        /// <param name="useMathTag">If set to true it wraps it in the math tag</param>
        /// <returns>A well formatted XML doc.</returns>
        public string SaveMathMl(bool useMathTag)
        {
            var xml = this.SaveMathML();
            if (useMathTag)
            {
                var inside = xml;
                // The element from SaveMathML becomes the only child of a new math element.
                xml = new XmlElement("math");
                xml.Add(inside);
            }
            return xml.ToString();
        }

        /// <summary>
        /// Acts only when the selection end sits on this element. The new Leaf goes at the end of
        /// the Row when the caret is after this element, or at its start when it is before. A Row
        /// adds to its own elements; any other element is first put into a new Row built around it.
        /// Example: caret after leaf x and typing "2" gives a Row holding x then 2, with the caret
        /// after 2.
        /// </summary>
        public virtual CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }
            if (arguments.End.MathTreeElement == this)
            {
                if (IsReadOnly)
                {
                    // Read-only input is reported as handled without any edit, so it is not passed
                    // elsewhere.
                    return CommandResult.True;
                }
                var row = this as Row ?? new Row(this);
                var leaf = new Leaf(text);
                if (arguments.End.CaretLocation == CaretLocations.After)
                {
                    row.Elements.Add(leaf);
                }
                else
                {
                    row.Elements.Insert(0, leaf);
                }
                arguments.SetSelection(leaf, CaretLocations.After);
                return new EditCommandResult(true, row, this);
            }
            return CommandResult.False;
        }

        /// <summary>
        /// Returning null tells the caller this element was removed. A read-only element, or a call
        /// naming another element, returns this unchanged.
        /// </summary>
        public virtual IMathTreeElement Delete(IMathTreeElement element)
        {
            if (element == this && !IsReadOnly)
            {
                return null;
            }
            return this;
        }

        /// <summary>
        /// Compares against absolute coordinates with strict bounds, so a point exactly on the edge
        /// is outside.
        /// </summary>
        public bool Contains(Point point)
        {
            var p = GetAbsolutePosition();
            return p.X < point.X && point.X < p.X + this.Size.Width && p.Y < point.Y && point.Y < p.Y + this.Size.Height;
        }

        /// <summary>
        /// Only the element under the selection end acts, with one branch per command. A branch
        /// that does not return, for example because the element is read-only, falls through to the
        /// neighbour re-dispatch at the end for non-navigation commands.
        /// </summary>
        public virtual CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }
            if (arguments.End.MathTreeElement == this)
            {
                if (command == MathEditorCommands.NavigateLeft || command == MathEditorCommands.NavigateStart) // protected arrow keys
                {
                    // Start-of-row only applies inside a Row; otherwise the command continues as a
                    // normal left step.
                    if (command == MathEditorCommands.NavigateStart)
                    {
                        // go to start of row

                        if (this.Parent is Row row)
                        {
                            arguments.SetSelection(row.Elements.FirstOrDefault(), CaretLocations.Before);
                            return new CommandResult(true);
                        }
                    }
                    // First press moves from after to before this same element, for example after
                    // "x" to before "x". An empty leaf skips this because both caret positions
                    // look the same.
                    if (!arguments.End.IsEmptyLeaf && arguments.End.CaretLocation != CaretLocations.Before)
                    {
                        arguments.SetSelection(this, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                    // Already before this element: step into the left neighbour and let it handle
                    // the key, so it can move within itself.
                    var navigateResult = NavigateLeft(arguments);
                    if (navigateResult.Handled)
                    {
                        return navigateResult;
                    }
                    // No left neighbour inside a fraction: from the denominator go to the end of
                    // the numerator; from the numerator leave to before the whole fraction.
                    if (arguments.End.MathTreeElement.Parent is Fraction leftFraction && leftFraction.Denominator == this)
                    {
                        arguments.SetSelection(leftFraction.Numerator, CaretLocations.After);
                        return new CommandResult(true);
                    }
                    if (arguments.End.MathTreeElement.Parent is Fraction leftFraction2 && leftFraction2.Numerator == this)
                    {
                        arguments.SetSelection(leftFraction2, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.NavigateRight || command == MathEditorCommands.NavigateEnd) // protected arrow keys
                {
                    if (command == MathEditorCommands.NavigateEnd)
                    {
                        // go to end of row

                        if (this.Parent is Row row)
                        {
                            arguments.SetSelection(row.Elements.LastOrDefault(), CaretLocations.After);
                            return new CommandResult(true);
                        }
                    }
                    // Mirror of the left case: first press moves from before to after this
                    // element.
                    if (!arguments.End.IsEmptyLeaf && arguments.End.CaretLocation != CaretLocations.After)
                    {
                        arguments.SetSelection(this, CaretLocations.After);
                        return new CommandResult(true);
                    }
                    var navigateResult = NavigateRight(arguments);
                    if (navigateResult.Handled)
                    {
                        return navigateResult;
                    }
                    // Inside a fraction: from the numerator go to the start of the denominator;
                    // from the denominator leave to after the whole fraction.
                    if (arguments.End.MathTreeElement.Parent is Fraction rightFraction && rightFraction.Numerator == this)
                    {
                        arguments.SetSelection(rightFraction.Denominator, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                    if (arguments.End.MathTreeElement.Parent is Fraction rightFraction2 && rightFraction2.Denominator == this)
                    {
                        arguments.SetSelection(rightFraction2, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.MoveLeft)
                {
                    // Moves only the selection end, so the range grows over this element while the
                    // start stays put.
                    if (arguments.End.CaretLocation == CaretLocations.After)
                    {
                        arguments.MoveEnd(this, CaretLocations.Before);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.MoveRight)
                {
                    if (arguments.End.CaretLocation == CaretLocations.Before)
                    {
                        arguments.MoveEnd(this, CaretLocations.After);
                        return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.Delete)
                {
                    if (!IsReadOnly)
                    {
                        // With only a caret, Delete before this element first turns into a range
                        // covering it, by moving the start past it, instead of removing anything
                        // at once.
                        if (!arguments.Selection.IsRangeSelected)
                        {
                            if (arguments.End.CaretLocation == CaretLocations.Before)
                            {
                                arguments.MoveStart(this, CaretLocations.After);
                                return new CommandResult(true);
                            }
                        }
                        else
                        {
                            // range selected
                            if (deleteSelectionRange(arguments))
                            {
                                // The selection is exactly this element, so a null replacement is
                                // returned to remove it.
                                return new EditCommandResult(true, null, this);
                            }
                        }
                    }
                }
                else if (command == MathEditorCommands.Backspace)
                {
                    if (!IsReadOnly)
                    {
                        if (!arguments.Selection.IsRangeSelected)
                        {
                            // Backspace after this element likewise first selects it by moving the
                            // start to before it.
                            if (arguments.End.CaretLocation == CaretLocations.After)
                            {
                                arguments.MoveStart(this, CaretLocations.Before);
                                return new CommandResult(true);
                            }
                        }
                        else
                        {
                            // range selected
                            if (deleteSelectionRange(arguments))
                            {
                                return new EditCommandResult(true, null, this);
                            }
                        }
                    }
                }
                else if (command == MathEditorCommands.InsertPower || command == MathEditorCommands.InsertSquarePower)
                {
                    if (!IsReadOnly)
                    {
                        // This element becomes the base and an empty leaf becomes the exponent.
                        var power = new Power(this, new Leaf());
                        if (command == MathEditorCommands.InsertSquarePower)
                        {
                            // already square power select base
                            ((Leaf)power.Index).Value = "2";
                            arguments.SetSelection(this, CaretLocations.After);
                        }
                        else
                        {
                            arguments.SetSelection(power.Index, CaretLocations.After);
                        }
                        return new EditCommandResult(true, power, this);
                    }
                }
                else if (command == MathEditorCommands.InsertSub)
                {
                    if (!IsReadOnly)
                    {
                        // Same wrapping as a power, with the caret moved into the new empty
                        // subscript.
                        var sub = new Subscript(this, new Leaf());
                        arguments.SetSelection(sub.Index, CaretLocations.After);
                        return new EditCommandResult(true, sub, this);
                    }
                }
                else if (command == MathEditorCommands.InsertSum || command == MathEditorCommands.InsertDiff)
                {
                    if (!IsReadOnly)
                    {
                        // Builds an operator and an empty operand, placing the operator on the
                        // side facing this element unless an Operation is already there. Example:
                        // caret after leaf a yields plus then the empty leaf, so the Row reads a,
                        // +, empty, with the caret in the empty leaf.
                        var op = OperationTypes.Plus;
                        if (command == MathEditorCommands.InsertDiff)
                        {
                            op = OperationTypes.Minus;
                        }


                        var row = this as Row;
                        var elements = new List<IMathTreeElement>();
                        var leaf = new Leaf();
                        elements.Add(leaf);
                        if (row != null)
                        {
                            if (arguments.End.CaretLocation == CaretLocations.After && !(row.Elements.LastOrDefault() is Operation))
                            {
                                elements.Insert(0, new Operation(op));
                            }
                            else if (arguments.End.CaretLocation == CaretLocations.Before && row.Elements.FirstOrDefault() is Operation == false)
                            {
                                elements.Add(new Operation(op));
                            }

                        }
                        else if (this is Operation == false)
                        {
                            if (arguments.End.CaretLocation == CaretLocations.After)
                            {
                                elements.Insert(0, new Operation(op));
                            }
                            else if (arguments.End.CaretLocation == CaretLocations.Before)
                            {
                                elements.Add(new Operation(op));
                            }
                        }
                        else if (Parent is Row parentRow)
                        {
                            var index = parentRow.Elements.IndexOf(this);
                            if (index > 0 && arguments.End.CaretLocation == CaretLocations.Before)
                            {
                                if (!(parentRow.Elements[index - 1] is Operation))
                                {
                                    elements.Insert(0, new Operation(op));
                                }
                            }
                            else if (index < parentRow.Elements.Count - 1)
                            {
                                if (!(parentRow.Elements[index + 1] is Operation))
                                {
                                    elements.Add(new Operation(op));
                                }
                            }
                        }
                        var result = InsertElements(arguments, true, elements.ToArray());
                        // Replaces the selection InsertElements set on the last inserted element,
                        // putting the caret in the new operand.
                        arguments.SetSelection(leaf, CaretLocations.After);
                        return result;
                    }
                }
                else if (command == MathEditorCommands.InsertPlus || command == MathEditorCommands.InsertMinus || command == MathEditorCommands.InsertMulti ||
                    command == MathEditorCommands.InsertEquality || command == MathEditorCommands.InsertColon || command == MathEditorCommands.InsertInequalityGreaterThan ||
                    command == MathEditorCommands.InsertInequalityGreaterThanOrEqualTo || command == MathEditorCommands.InsertInequalityLessThan || command == MathEditorCommands.InsertInequalityLessThanOrEqualTo ||
                    command == MathEditorCommands.InsertSystemOr)
                {
                    if (!IsReadOnly)
                    {
                        // Maps the command to an operator, so one branch serves every plain binary
                        // or relational symbol; the caret lands after the new operator.
                        var op = GetOperationTypeFromCommand(command);
                        var operation = new Operation(op);
                        return InsertElements(arguments, true, operation);
                    }
                }
                else if (command == MathEditorCommands.InsertSystemAnd && !IsReadOnly)
                {
                    // Groups this element with a new empty leaf and puts the caret before the
                    // leaf, so typing fills the second part.
                    var systemAnd = new SystemAnd();
                    systemAnd.Elements.Add(this);
                    var leaf = new Leaf();
                    systemAnd.Elements.Add(leaf);
                    arguments.SetSelection(leaf, CaretLocations.Before);
                    return new EditCommandResult(true, systemAnd, this);
                }
                else if (command == MathEditorCommands.Bracket)
                {
                    if (!IsReadOnly)
                    {
                        // Wraps this element in a bracketed Fenced element.
                        var bracket = new Fenced(this);
                        return new EditCommandResult(true, bracket, this);
                    }
                }
                else if (command == MathEditorCommands.TakeMathRoot)
                {
                    if (!IsReadOnly)
                    {
                        // This element is the first part of the root and an empty leaf the second.
                        var mathRoot = new MathRoot(this, new Leaf());
                        return new EditCommandResult(true, mathRoot, this);
                    }
                }
                else if (command == MathEditorCommands.TakeSquareMathRoot)
                {
                    if (!IsReadOnly)
                    {
                        var sqrt = new SquareMathRoot(this);
                        return new EditCommandResult(true, sqrt, this);
                    }
                }
                else if (command == MathEditorCommands.InsertLog)
                {
                    if (!IsReadOnly)
                    {
                        // check if is empty
                        if (this is Leaf leaf && leaf.IsEmptyLeaf)
                        {
                            var log = new Subscript(new Leaf("log"), new Leaf());
                            arguments.SetSelection(log.Index, CaretLocations.After);
                            return new EditCommandResult(true, log, this);

                        }
                        else
                        {
                            var log = new Subscript(new Leaf("log"), new Leaf());
                            // Otherwise the log is added beside this element, without moving the
                            // selection there, and the caret then goes into its empty subscript.
                            var result = InsertElements(arguments, false, log);
                            arguments.SetSelection(log.Index, CaretLocations.After);
                            return result;
                        }
                    }
                }
                else if (command == MathEditorCommands.InsertDivision)
                {
                    if (!IsReadOnly)
                    {
                        IMathTreeElement fromElement;
                        if (arguments.End.CaretLocation == CaretLocations.Before)
                        {
                            // A higher-priority neighbour on the caret side takes over the
                            // command. Because the comparison is strict, the neighbour's own check
                            // fails for this element, so the re-dispatch does not bounce back.
                            fromElement = GetLeftElement();
                            if (fromElement != null && fromElement.EditPriority > this.EditPriority)
                            {
                                arguments.SetSelection(fromElement, CaretLocations.After);
                                return this.Root.HandleCommand(command, arguments);
                            }
                        }
                        else
                        {
                            fromElement = GetRightElement();
                            if (fromElement != null && fromElement.EditPriority > this.EditPriority)
                            {
                                arguments.SetSelection(fromElement, CaretLocations.Before);
                                return this.Root.HandleCommand(command, arguments);
                            }
                        }
                        Fraction fraction;
                        var leaf = new Leaf();
                        // Caret after this element makes it the numerator over an empty
                        // denominator, for example a/empty. Caret before makes it the denominator
                        // under an empty numerator. The caret goes into the empty part.
                        if (arguments.End.CaretLocation == CaretLocations.After)
                        {
                            fraction = new Fraction(this, leaf);
                        }
                        else
                        {
                            fraction = new Fraction(leaf, this);
                        }
                        arguments.SetSelection(leaf, CaretLocations.After);
                        return new EditCommandResult(true, fraction, this);
                    }
                }
                else if (command == MathEditorCommands.InsertEmptyFraction)
                {
                    if (!IsReadOnly)
                    {
                        // Adds a fully empty fraction beside this element and puts the caret in
                        // its numerator.
                        var fraction = new Fraction(new Leaf(), new Leaf());
                        var result = InsertElements(arguments, false, fraction);
                        arguments.SetSelection(fraction.Numerator, CaretLocations.After);
                        return result;
                    }
                }
                else if (command == MathEditorCommands.OpenParenthesis || command == MathEditorCommands.CloseParenthesis)
                {
                    if (!IsReadOnly)
                    {
                        IMathTreeElement paren;
                        if (command == MathEditorCommands.OpenParenthesis)
                        {
                            // Inserts a single bracket element rather than a Fenced pair.
                            paren = new LeftParenthesis();
                        }
                        else
                        {
                            paren = new RightParenthesis();
                        }
                        return InsertElements(arguments, true, paren);
                    }
                }
                // A command nothing above used is given to the left neighbour at its after
                // position. The history check skips a point already tried, which stops two
                // neighbours passing the same command back and forth forever.
                if (arguments.End.CaretLocation == CaretLocations.Before && !MathEditorCommandTool.IsNavigationCommand(command))
                {
                    var leftElement = GetLeftElement();
                    if (leftElement != null && !arguments.SelectionTracking.ContainsEndInHistory(new SelectionPoint(leftElement, CaretLocations.After)))
                    {
                        // redirect the command to the left element
                        arguments.SetSelection(leftElement, CaretLocations.After);
                        return this.Root.HandleCommand(command, arguments);
                    }
                }
                // Same hand-off to the right, reached when the caret is after this element or no
                // left hand-off happened.
                if (arguments.End.CaretLocation == CaretLocations.After && !MathEditorCommandTool.IsNavigationCommand(command))
                {
                    var rightElement = GetRightElement();
                    if (rightElement != null && !arguments.SelectionTracking.ContainsEndInHistory(new SelectionPoint(rightElement, CaretLocations.Before)))
                    {
                        // redirect the command to the right element
                        arguments.SetSelection(rightElement, CaretLocations.Before);
                        return this.Root.HandleCommand(command, arguments);
                    }
                }
            }
            return CommandResult.False;
        }

        /// <summary>
        /// With the caret after, elements are appended in order. With it before, they are inserted
        /// at positions 0, 1, 2 so they keep their order. Example: plus and an empty leaf before a
        /// gives plus, empty, a. When this is a Row, the new elements go at the row's ends.
        /// </summary>
        private CommandResult InsertElements(HandleArguments arguments, bool setSelection, params IMathTreeElement[] elements)
        {
            var row = this as Row ?? new Row(this);
            if (arguments.End.CaretLocation == CaretLocations.After)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    var added = elements[i];
                    row.Elements.Add(added);
                }
            }
            else
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    var added = elements[i];
                    row.Elements.Insert(i, added);
                }
            }
            if (setSelection)
            {
                arguments.SetSelection(elements.Last(), CaretLocations.After);
            }
            return new EditCommandResult(true, row, this);
        }
        public event EventHandler Changed;

        /// <summary>
        /// Walks up to the root, so only the root raises Changed. This base version never raises
        /// Changed for an element that has a parent, so subscribers attach to the root.
        /// </summary>
        public virtual void RaiseChanged()
        {
            if (Parent != null)
            {
                Parent.RaiseChanged();
            }
            else
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        internal double GetWidth(string text, FontStyle fontStyle)
        {
            return GetStringSize(text, fontStyle, out _).Width;
        }

        /// <summary>
        /// Needs Init.MeasuringContext set before any measuring, or it throws. Uses this element's
        /// effective font family and size, so inherited and index-reduced sizes apply.
        /// </summary>
        internal Size GetStringSize(string text, FontStyle fontStyle, out double baseline)
        {
            if (Init.MeasuringContext == null)
            {
                throw new Exception("Init.MeasuringContext must be initialized");
            }
            var res = Init.MeasuringContext.GetTextSize(text, this.FontFamily, fontStyle, this.FontSize);
            baseline = res.Baseline;
            return res.Size;
        }

        /// <summary>
        /// Gets the element next to this element. Searches Row and Power elements.
        /// </summary>
        /// <returns>Null if there are no element to the left; Otherwise, the first element to the left</returns>
        public IMathTreeElement GetLeftElement()
        {
            // Previous sibling in a Row. An index steps back to its power's base. Inside a Fenced
            // element, the content goes to the left bracket and the left bracket goes to the
            // Fenced element's own left neighbour. Otherwise null, for example the first element
            // of a row or a power base outside a row.
            if (this.Parent is Row row)
            {
                var index = row.Elements.IndexOf(this);
                // Index 0, or -1 if not found, means there is no sibling; the other parent kinds
                // are still checked.
                if (index > 0)
                {
                    return row.Elements[index - 1];
                }
            }
            if (this.Parent is Power power && power.Index == this)
            {
                return power.Base;
            }
            if (this.Parent is Fenced fenced)
            {
                if (fenced.Element == this)
                {
                    return fenced.LeftParenthesis;
                }
                else if (this is LeftParenthesis && fenced.Parent != null)
                {
                    // try to find left element of parent
                    return fenced.GetLeftElement();
                }
            }
            return null;
        }

        /// <summary>
        /// Descends through Rows by their last child and through Powers by their index. It returns
        /// null for any other element so that callers keep the element they passed in.
        /// </summary>
        protected IMathTreeElement GetLastElement(IMathTreeElement treeElement)
        {
            if (treeElement is Row row)
            {
                var last = row.Elements[row.Elements.Count - 1];
                var lastLast = GetLastElement(last);
                return lastLast ?? last;

            }
            if (treeElement is Power power)
            {
                var elem = power.Index;
                var lastLast = GetLastElement(elem);
                return lastLast ?? elem;
            }
            return null;
        }

        /// <summary>
        /// Gets the element next to this element. Searches Row and Power elements.
        /// </summary>
        /// <returns>Null if there are no element to the right; Otherwise, the first element to the right</returns>
        public IMathTreeElement GetRightElement()
        {
            // Mirror of GetLeftElement: next sibling in a Row, base to index, content to right
            // bracket, and right bracket to the Fenced element's right neighbour.
            if (this.Parent is Row row)
            {
                var index = row.Elements.IndexOf(this);
                if (index >= 0 && index + 1 < row.Elements.Count)
                {
                    return row.Elements[index + 1];
                }
            }
            if (this.Parent is Power power && power.Base == this)
            {
                return power.Index;
            }
            if (this.Parent is Fenced fenced)
            {
                if (fenced.Element == this)
                {
                    return fenced.RightParenthesis;
                }
                else if (this is RightParenthesis && fenced.Parent != null)
                {
                    // try to find right element of parent
                    return fenced.GetRightElement();
                }
            }
            return null;
        }
        /// <summary>
        /// Mirror of GetLastElement through first Row children and Power bases; NavigateRight uses
        /// it to enter a power at its left edge.
        /// </summary>
        protected IMathTreeElement GetFirstElement(IMathTreeElement treeElement)
        {
            if (treeElement is Row row)
            {
                var first = row.Elements[0];
                var firstFirst = GetFirstElement(first);
                return firstFirst ?? first;

            }
            if (treeElement is Power power)
            {
                var elem = power.Base;
                var firstFirst = GetFirstElement(elem);
                return firstFirst ?? elem;
            }
            return null;
        }

        /// <summary>
        /// Sets the selection to its left element, if there is one.
        /// </summary>
        public bool SetSelectionToLeft(HandleArguments arguments)
        {
            var left = GetLeftElement();
            if (left != null)
            {
                arguments.SetSelection(left, CaretLocations.After);
                return true;
            }
            return false;
        }

        public CommandResult NavigateLeft(HandleArguments arguments)
        {
            // Puts the caret after the left neighbour and lets that neighbour handle the same key.
            // With the base handling, it then moves before itself. Example: caret before b in "a
            // b" ends before a, one visible step.
            var left = GetLeftElement();
            if (left != null)
            {
                arguments.SetSelection(left, CaretLocations.After);
                return left.HandleCommand(MathEditorCommands.NavigateLeft, arguments);
            }
            return CommandResult.False;
        }

        public CommandResult NavigateRight(HandleArguments arguments)
        {
            var right = GetRightElement();
            if (right != null)
            {
                // Entering a power from the left should land at its deepest leftmost part, for
                // example the base, not the power as a whole.
                if (right is Power)
                {
                    // go to its left most element 
                    right = GetFirstElement(right);
                }
                arguments.SetSelection(right, CaretLocations.Before);
                return right.HandleCommand(MathEditorCommands.NavigateRight, arguments);
            }
            return CommandResult.False;
        }
        public Point GetAbsolutePosition()
        {
            // Offsets are relative to the parent, so adding every ancestor's offsets gives the
            // position in root coordinates.
            Point p = new Point(XOffset, YOffset);
            IMathTreeElement elem = this.Parent;
            while (elem != null)
            {
                p.Offset(elem.XOffset, elem.YOffset);
                elem = elem.Parent;
            }
            return p;
        }
        internal OperationTypes GetOperationTypeFromCommand(MathEditorCommands command)
        {
            if (command == MathEditorCommands.InsertMinus)
            {
                return OperationTypes.Minus;
            }
            else if (command == MathEditorCommands.InsertPlus)
            {
                return OperationTypes.Plus;
            }
            else if (command == MathEditorCommands.InsertMulti)
            {
                return OperationTypes.Dot;
            }
            else if (command == MathEditorCommands.InsertEquality)
            {
                return OperationTypes.Equality;
            }
            else if (command == MathEditorCommands.InsertColon)
            {
                // Colon maps to the division operator. Any command not listed maps to None.
                return OperationTypes.Division;
            }
            else if (command == MathEditorCommands.InsertInequalityGreaterThan)
            {
                return OperationTypes.GreaterThan;
            }
            else if (command == MathEditorCommands.InsertInequalityLessThan)
            {
                return OperationTypes.LessThan;
            }
            else if (command == MathEditorCommands.InsertInequalityGreaterThanOrEqualTo)
            {
                return OperationTypes.GreaterThanOrEqualTo;
            }
            else if (command == MathEditorCommands.InsertInequalityLessThanOrEqualTo)
            {
                return OperationTypes.LessThanOrEqualTo;
            }
            else if (command == MathEditorCommands.InsertSystemOr)
            {
                return OperationTypes.Or;
            }
            else
            {
                return OperationTypes.None;
            }
        }

        public void DeepWalk(Action<IMathTreeElement> visitor)
        {
            // Pre-order: the visitor sees this element before the subclass walks its children.
            visitor(this);
            DeepWalkDown(visitor);
        }
        protected abstract void DeepWalkDown(Action<IMathTreeElement> visitor);

        public virtual CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            if (Contains(point))
            {
                var p = GetAbsolutePosition();
                // Splits at three fifths of the width. Example: left edge 100, width 50 gives a
                // split at 130, so a click at 125 places the caret before and one at 135 places it
                // after.
                double middle = p.X + 3 * (this.Size.Width / 5);
                arguments.SetSelection(this, point.X < middle ? CaretLocations.Before : CaretLocations.After);
                return CommandResult.True;
            }
            return CommandResult.False;
        }

        private bool deleteSelectionRange(HandleArguments arguments)
        {
            var selection = arguments.Selection;
            // True only when both selection ends sit on this element on opposite sides, in either
            // order, which means exactly this element is selected.
            if (selection.IsRangeSelected &&
                selection.Start.MathTreeElement == selection.End.MathTreeElement &&
                selection.End.MathTreeElement == this)
            {
                if (arguments.End.CaretLocation == CaretLocations.After && arguments.Start.CaretLocation == CaretLocations.Before)
                {
                    return true;
                }

                if (arguments.End.CaretLocation == CaretLocations.Before && arguments.Start.CaretLocation == CaretLocations.After)
                {
                    return true;
                }
            }
            return false;
        }
        public abstract void Measure(CallContext callContext);
        public abstract void Draw(CallContext callContext, Point location, IDrawingContext dc);
        public abstract IXmlElement SaveMathML();

        /// <summary>
        /// When overridden, performs a deep copy of this instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public abstract IMathTreeElement Copy();

        /// <summary>
        /// When overridden, gets all the child elements, and this element too.
        /// </summary>
        /// <returns>All the elements.</returns>
        public abstract List<IMathTreeElement> GetElements();

        public virtual CommandResult Paste(IMathTreeElement mathTreeElement, HandleArguments arguments)
        {
            if (!arguments.IsValid)
            {
                return CommandResult.False;
            }
            // Places the pasted element like typed text, before or after this element within a
            // Row, and puts the caret after it.
            if (arguments.End.MathTreeElement == this)
            {
                var row = this as Row;
                if (row == null)
                {
                    row = new Row(this);
                }
                if (arguments.End.CaretLocation == CaretLocations.After)
                {
                    row.Elements.Add(mathTreeElement);
                }
                else
                {
                    row.Elements.Insert(0, mathTreeElement);
                }
                arguments.SetSelection(mathTreeElement, CaretLocations.After);
                return new EditCommandResult(true, row, this);
            }
            return CommandResult.False;
        }

        public virtual void Validate(List<IMathTreeElementValidator> validators, MathTreeElementValidation validation)
        {
            // The list includes this element, so it is removed to avoid validating itself forever.
            // Children are validated first, then this element: a post-order pass.
            var elements = this.GetElements();
            elements.Remove(this);

            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].Validate(validators, validation);
            }

            for (int i = 0; i < validators.Count; i++)
            {
                validators[i].Validate(this, validation);
            }
        }
        public virtual bool Compare(IMathTreeElement element)
        {
            if (this.GetType() != element.GetType())
            {
                return false;
            }
            // Copies the lists so that removing the element itself does not touch what GetElements
            // returned. This base version compares only types and the ordered children, so two
            // childless elements of the same type match.
            var elements = this.GetElements().ToList();
            var otherElements = element.GetElements().ToList();

            if (elements.Contains(this))
            {
                elements.Remove(this);
            }

            if (otherElements.Contains(element))
            {
                otherElements.Remove(element);
            }

            if (elements.Count != otherElements.Count)
            {
                return false;
            }

            for (int i = 0; i < elements.Count; i++)
            {
                var e1 = elements[i];
                var e2 = otherElements[i];
                if (!e1.Compare(e2))
                {
                    return false;
                }
            }
            return true;
        }

        public T Visit<T>(IMathTreeVisitor<T> visitor)
        {
            // Uses null visitor arguments.
            return Visit<T>(visitor, null);
        }

        public abstract T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args);
        public void SetProperties(Dictionary<string, object> properties)
        {
            // An empty input on an element that never had properties returns early, so no
            // dictionary is created. Otherwise the old contents are replaced by a copy of the
            // given entries.
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }
            if (properties.Count == 0 && _properties == null)
            {
                return;
            }
            this.Properties.Clear();

            foreach (var item in properties)
            {
                this.Properties.Add(item.Key, item.Value);
            }
        }
        /// <summary>
        /// Call this method inside measure to set the size.
        /// </summary>
        /// <param name="callContext"></param>
        /// <param name="size"></param>
        protected void SetSize(CallContext callContext, Size size)
        {
            // The listener can replace the measured size before it is stored; with no listener the
            // size is stored as given.
            if (callContext != null && callContext.MathTreeBuilderListener != null)
            {
                size = callContext.MathTreeBuilderListener.ChangingSize(this, size);
            }
            this.Size = size;
        }
        /// <summary>
        /// Call this method to set the middle line.
        /// </summary>
        /// <param name="callContext"></param>
        /// <param name="middleLine"></param>
        protected void SetMiddleLine(CallContext callContext, double middleLine)
        {
            if (callContext != null && callContext.MathTreeBuilderListener != null)
            {
                // As with SetSize, the listener may change the middle line before it is stored.
                middleLine = callContext.MathTreeBuilderListener.ChangingMiddleLine(this, middleLine);
            }
            MiddleLine = middleLine;
        }

        protected void OnDrawingElement(CallContext callContext, Point location, IDrawingContext dc)
        {
            // Only informs the listener; the drawing itself is done by the subclass.
            if (callContext != null && callContext.MathTreeBuilderListener != null)
            {
                callContext.MathTreeBuilderListener.DrawingElement(this, location, dc);
            }
        }

        /// <summary>
        /// Compared in InsertDivision: the neighbour with the strictly higher priority receives the
        /// fraction command.
        /// </summary>
        public abstract EditPriorities EditPriority { get; }

        public abstract bool IsFilled { get; }
    }
}
