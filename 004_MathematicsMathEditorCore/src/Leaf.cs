/*
 * An editable text node, where typing, caret moves and most structural edits begin. Its text is
 * split into runs of italic symbols and upright digits, decimal separators and parentheses, which
 * drive measuring, drawing and MathML output. Commands never restructure the parent directly. They
 * change Value and return an EditCommandResult naming the element that should take this leaf's
 * place. That element can be a Row, Fraction, Power or Subscript built from split pieces, or null
 * to remove the leaf. The containing element, as in Fraction's subtree handling, swaps it in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mathematics.MathEditor.Core.MathML;

namespace Mathematics.MathEditor.Core
{
    public class Leaf : MathTreeElement
    {
        public Leaf()
            : base() { }

        public Leaf(string value)
            : this()
        {
            Value = value;
        }

        public override EditPriorities EditPriority
        {
            get { return EditPriorities.Normal; }
        }

        private string _value;
        /// <summary>
        /// An equal string raises nothing; any real change raises a change event.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaiseChanged();
                }
            }
        }

        private string _watermark;
        /// <summary>
        /// Unlike Value, changing the watermark raises no change event.
        /// </summary>
        public string Watermark
        {
            get { return _watermark; }
            set
            {
                if (_watermark != value)
                {
                    _watermark = value;
                }
            }
        }

        /// <summary>
        /// Null and empty both count as empty.
        /// </summary>
        public bool IsEmptyLeaf
        {
            get { return String.IsNullOrEmpty(Value); }
        }

        public override bool IsFilled
        {
            get { return !IsEmptyLeaf; }
        }

        /// <summary>
        /// Styles the whole value at once: text that parses as a double under the current culture
        /// is upright, other non-empty text italic. Within this class it is read only when
        /// measuring an empty leaf, where it yields Normal.
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                if (String.IsNullOrEmpty(_value)) return FontStyle.Normal;

                // Check for numbers.
                double valueAsDouble;
                if (double.TryParse(_value, out valueAsDouble))
                    return FontStyle.Normal;

                return FontStyle.Italic;
            }
        }

        /// <summary>
        /// An empty leaf still reserves space. A parentless, editable leaf with a watermark uses
        /// the watermark's size; otherwise it uses the size of "W". A non-empty leaf sums the
        /// widths of its style runs and takes the tallest run's height, ignoring the run baselines.
        /// Example: "x2" is measured as italic "x" plus upright "2". Either way, the middle line is
        /// half the height.
        /// </summary>
        public override void Measure(CallContext callContext)
        {
            if (string.IsNullOrEmpty(Value))
            {
                var forMeasure = Parent == null && !IsReadOnly && !string.IsNullOrEmpty(_watermark)
                    ? _watermark
                    : "W";

                double middleLine;
                Size = GetStringSize(forMeasure, forMeasure == _watermark ? FontStyle.Italic : FontStyle, out middleLine);
            }
            else
            {
                var splitted = splitByNumbers();

                double height = 0;
                double width = 0;
                for (int i = 0; i < splitted.Count; i++)
                {
                    var split = splitted[i];

                    double baseline;
                    var size = GetStringSize(split.Chars,
                        split.Italic ? FontStyle.Italic : FontStyle.Normal, out baseline);

                    width += size.Width;
                    if (height < size.Height)
                        height = size.Height;
                }

                Size = new Size(width, height);
            }

            MiddleLine = Size.Height / 2;
        }

        /// <summary>
        /// An empty leaf draws its watermark in gray italic, under the same conditions as Measure,
        /// or else a dotted rectangle of the measured Size. Otherwise each style run is drawn left
        /// to right, advancing by the width DrawText returns.
        /// </summary>
        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
        {
            var position = new Point(location.X, location.Y);
            position.Offset(XOffset, YOffset);
            if (IsEmptyLeaf)
            {
                if (Parent == null && !IsReadOnly && !string.IsNullOrEmpty(_watermark))
                {
                    var watermarkSize = dc.DrawText(_watermark, position, FontFamily, FontStyle.Italic, FontSize, Brush.Gray);
                    position.Offset(watermarkSize.Width, 0);
                    return;
                }

                var pen = new Pen(Foreground, 1);
                pen.DashStyle = DashStyles.Dot;
                dc.DrawRectangle(Background, pen, new Rect(position, Size));
            }
            else
            {
                var splitted = splitByNumbers();

                for (int i = 0; i < splitted.Count; i++)
                {
                    var chars = splitted[i];

                    var size = dc.DrawText(chars.Chars, position, FontFamily,
                        chars.Italic ? FontStyle.Italic : FontStyle.Normal, FontSize, Foreground);

                    position.Offset(size.Width, 0);
                }
            }
        }

        public override IMathTreeElement Copy()
        {
            return new Leaf(Value);
        }

        #region Commands

        /// <summary>
        /// Acts only when the caret end is in this leaf. It inserts the text at the caret index and
        /// moves the caret past it. Example: Value "ab" at index 1 with text "x" becomes "axb" with
        /// the caret at 2.
        /// </summary>
        public override CommandResult HandleTextInput(string text, HandleArguments arguments)
        {
            if (!arguments.IsValid)
                return CommandResult.False;

            if (arguments.End.MathTreeElement == this)
            {
                if (Value == null) Value = "";
                Value = Value.Insert(arguments.End.Index, text);
                RaiseChanged();

                var newIndex = arguments.End.Index + text.Length;
                arguments.SetSelection(this, newIndex);
                return new CommandResult(true);
            }

            return CommandResult.False;
        }

        /// <summary>
        /// Pasting into an empty leaf replaces the leaf with the pasted element. Otherwise the leaf
        /// is cut at the caret, and the result is a Row of the left part, the pasted element and
        /// the right part, with the caret before the pasted element. Example: "abc" at index 1
        /// becomes Row("a", pasted, "bc").
        /// </summary>
        public override CommandResult Paste(IMathTreeElement mathTreeElement, HandleArguments arguments)
        {
            if (!arguments.IsValid)
                return CommandResult.False;

            if (arguments.End.MathTreeElement == this)
            {
                if (string.IsNullOrEmpty(Value))
                {
                    arguments.SetSelection(mathTreeElement, CaretLocations.Before);
                    return new EditCommandResult(true, mathTreeElement, this);
                }

                var rightLeaf = splitLeaf(this, arguments.End.Index);
                arguments.SetSelection(mathTreeElement, CaretLocations.Before);
                return new EditCommandResult(true, new Row(this, mathTreeElement, rightLeaf), this);
            }

            return CommandResult.False;
        }

        /// <summary>
        /// Commands act only when the caret end is in this leaf; otherwise, or when no branch
        /// returns, the base class handles the command.
        /// </summary>
        public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
        {
            if (!arguments.IsValid)
                return CommandResult.False;

            if (arguments.End.MathTreeElement == this)
            {
                var index = arguments.End.Index;
                var text = Value ?? "";

                // Navigate commands collapse the selection at the new index, while Move commands
                // extend it by moving only its end. At the start or end of the text, these
                // commands fall through to the base class.
                if ((command == MathEditorCommands.NavigateLeft || command == MathEditorCommands.MoveLeft) && index > 0)
                {
                    var newIndex = index - 1;

                    if (command == MathEditorCommands.MoveLeft)
                        arguments.MoveEnd(this, newIndex);
                    else
                        arguments.SetSelection(this, newIndex);

                    return new CommandResult(true);
                }
                else if ((command == MathEditorCommands.NavigateRight || command == MathEditorCommands.MoveRight) && index < text.Length)
                {
                    var newIndex = index + 1;

                    if (command == MathEditorCommands.MoveRight)
                        arguments.MoveEnd(this, newIndex);
                    else
                        arguments.SetSelection(this, newIndex);

                    return new CommandResult(true);
                }

                // An empty leaf asks to be removed by returning null. A range selected inside this
                // leaf is deleted first. Otherwise the character before the caret is removed. At
                // index 0 the caret is moved to the left of this leaf and the command is
                // dispatched again from Root.
                if (command == MathEditorCommands.Backspace)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        return new EditCommandResult(true, null, this);
                    }

                    if (DeleteSelectionRange(arguments))
                        return new EditCommandResult(true, this, this);

                    var removedCharIndex = index - 1;
                    if (removedCharIndex >= 0 && removedCharIndex < text.Length)
                    {
                        var newText = text.Remove(removedCharIndex, 1);
                        Value = newText;
                        arguments.SetSelection(this, removedCharIndex);

                        IMathTreeElement returnElement = this;

                        // Exact type check: only a parent whose type is Row itself qualifies,
                        // while the Delete branch below also accepts types derived from Row.
                        if (string.IsNullOrEmpty(Value) && Parent != null && Parent.GetType() == typeof(Row))
                            returnElement = null;

                        return new EditCommandResult(true, returnElement, this);
                    }
                    else
                    {
                        // If SetSelectionToLeft fails or Root does not handle the command, control
                        // falls through to the base class.
                        if (SetSelectionToLeft(arguments) && Root.HandleCommand(command, arguments).Handled)
                            return new CommandResult(true);
                    }
                }
                else if (command == MathEditorCommands.Delete)
                {
                    // Mirrors Backspace but removes the character at the caret and keeps the caret
                    // index. At the end of the text nothing is removed here, and the base class
                    // gets the command.
                    if (string.IsNullOrEmpty(text))
                    {
                        return new EditCommandResult(true, null, this);
                    }

                    if (DeleteSelectionRange(arguments))
                        return new EditCommandResult(true, this, this);

                    var removedCharIndex = index;
                    if (removedCharIndex < text.Length)
                    {
                        var newText = text.Remove(removedCharIndex, 1);
                        Value = newText;
                        arguments.SetSelection(this, index);

                        IMathTreeElement returnElement = this;

                        if (string.IsNullOrEmpty(Value) && Parent is Row)
                            returnElement = null;

                        return new EditCommandResult(true, returnElement, this);
                    }
                }
                else if (command == MathEditorCommands.InsertDivision)
                {
                    // Text before the caret stays in this leaf as the numerator, and the rest
                    // becomes the denominator. Example: "12" at index 1 gives 1 over 2 with the
                    // caret at the start of the denominator. At index 0 all the text moves to the
                    // denominator and the caret stays in the now empty numerator.
                    var secondLeaf = splitLeaf(this, index);
                    arguments.SetSelection(index > 0 ? secondLeaf : this, 0);
                    return new EditCommandResult(true, new Fraction(this, secondLeaf), this);
                }
                else if (command == MathEditorCommands.InsertEmptyFraction)
                {
                    // Inserted with setSelection false, although InsertElement still sets the
                    // caret unless the caret is mid-text; either way the caret is then put before
                    // the new numerator.
                    var newFraction = new Fraction(new Leaf(), new Leaf());
                    var result = InsertElement(arguments, newFraction, false);
                    arguments.SetSelection(newFraction.Numerator, CaretLocations.Before);
                    return result;
                }
                else if (command == MathEditorCommands.InsertSum || command == MathEditorCommands.InsertDiff)
                {
                    // Same split as division, but the pieces become a Row with a plus or minus
                    // Operation between them; at index 0 the left piece is an empty leaf.
                    var secondLeaf = splitLeaf(this, index);
                    arguments.SetSelection(index > 0 ? secondLeaf : this, 0);
                    return new EditCommandResult(true, new Row(this, new Operation(command == MathEditorCommands.InsertDiff ? OperationTypes.Minus : OperationTypes.Plus), secondLeaf), this);
                }
                else if (command == MathEditorCommands.InsertPower || command == MathEditorCommands.InsertSquarePower)
                {
                    // A square power pre-fills the exponent with "2"; a plain power starts empty.
                    // AddIndex returns false at caret 0, which leaves the command to the base
                    // class.
                    var indexLeaf = command == MathEditorCommands.InsertSquarePower ? new Leaf("2") : new Leaf();
                    IMathTreeElement insertedPower;
                    if (AddIndex(index, arguments, indexLeaf, false, out insertedPower))
                        return new EditCommandResult(true, insertedPower, this);
                }
                else if (command == MathEditorCommands.InsertSub)
                {
                    var indexLeaf = new Leaf();
                    IMathTreeElement insertedSubscript;
                    if (AddIndex(index, arguments, indexLeaf, true, out insertedSubscript))
                        return new EditCommandResult(true, insertedSubscript, this);
                }
                else if (command == MathEditorCommands.OpenParenthesis
                    || command == MathEditorCommands.CloseParenthesis)
                {
                    // Parentheses are separate elements inserted at the caret, splitting the text
                    // when the caret is mid-text.
                    IMathTreeElement parenthesis = command == MathEditorCommands.OpenParenthesis
                        ? (IMathTreeElement)new LeftParenthesis()
                        : new RightParenthesis();

                    return InsertElement(arguments, parenthesis);
                }
                else if (command == MathEditorCommands.InsertPlus
                    || command == MathEditorCommands.InsertMinus
                    || command == MathEditorCommands.InsertMulti
                    || command == MathEditorCommands.InsertEquality
                    || command == MathEditorCommands.InsertColon
                    || command == MathEditorCommands.InsertInequalityGreaterThan
                    || command == MathEditorCommands.InsertInequalityGreaterThanOrEqualTo
                    || command == MathEditorCommands.InsertInequalityLessThan
                    || command == MathEditorCommands.InsertInequalityLessThanOrEqualTo
                    || command == MathEditorCommands.InsertSystemOr)
                {
                    // Each listed operator becomes an Operation inserted at the caret in the same
                    // way.
                    var operation = new Operation(GetOperationTypeFromCommand(command));
                    return InsertElement(arguments, operation);
                }
            }

            return base.HandleCommand(command, arguments);
        }

        /// <summary>
        /// Maps a click to a caret index by walking the characters left to right with their
        /// measured widths. Digits, parentheses and decimal separators are upright and all else
        /// italic. A click in the left 3/5 of a character puts the caret before it, otherwise after
        /// it. Example: with 10-unit characters from X=0, a click at X=15 hits the second
        /// character, and since 15 ≤ 10+6 the caret goes to index 1.
        /// </summary>
        public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
        {
            if (Contains(point))
            {
                var absolutePoint = GetAbsolutePosition();
                var text = this._value;
                if (string.IsNullOrEmpty(text))
                {
                    arguments.SetSelection(this, CaretLocations.Inside);
                    return CommandResult.True;
                }

                var currX = absolutePoint.X;
                for (int i = 0; i < text.Length; i++)
                {
                    var ch = text[i];
                    var chWidth = GetWidth(ch.ToString(), !IsDecimalSeparator(ch) && IsItalic(ch) ? FontStyle.Italic : FontStyle.Normal);

                    if (currX <= point.X && point.X <= currX + chWidth)
                    {
                        var leftHalf = currX <= point.X && point.X <= currX + (3 * chWidth) / 5;
                        if (leftHalf)
                            arguments.SetSelection(this, i);
                        else
                            arguments.SetSelection(this, i + 1);
                    }

                    currX += chWidth;
                }

                return CommandResult.True;
            }

            return base.HandleMouseDown(point, arguments);
        }

        #endregion Commands

        #region Utilities

        /// <summary>
        /// Builds the replacement for inserting an element at the caret. With empty text the
        /// element replaces the leaf. At caret 0 the result is Row(element, this), at the end
        /// Row(this, element), and mid-text Row(left, element, right). The setSelection flag only
        /// affects the mid-text case. Example: "ab" at 1 gives Row("a", element, "b") with the
        /// caret at the start of "b".
        /// </summary>
        private CommandResult InsertElement(HandleArguments arguments, IMathTreeElement element, bool setSelection = true)
        {
            var index = arguments.End.Index;
            var text = Value ?? "";

            if (string.IsNullOrEmpty(text))
            {
                arguments.SetSelection(element, CaretLocations.After);
                return new EditCommandResult(true, element, this);
            }

            var row = index <= 0
                ? new Row(element, this)
                : new Row(this, element);

            // If element is not inserted at the end of input and if input is not empty, split
            // input into two separate leaves and insert operation between them.
            if (index > 0 && text.Length > 0 && index != text.Length)
            {
                var secondLeaf = splitLeaf(this, index);
                row.Elements.Add(secondLeaf);

                if (setSelection)
                    arguments.SetSelection(secondLeaf, 0);
            }
            else
                arguments.SetSelection(element, CaretLocations.After);

            return new EditCommandResult(true, row, this);
        }

        /// <summary>
        /// Changes the given leaf to keep the text before index and returns a new leaf with the
        /// rest; index must be between 0 and the text length, or Substring throws.
        /// </summary>
        private Leaf splitLeaf(Leaf leaf, int index)
        {
            var text = leaf.Value ?? "";

            leaf.Value = text.Substring(0, index);
            return new Leaf(text.Substring(index));
        }

        /// <summary>
        /// Finds the base by scanning backward from the character before the caret. A run of digits
        /// containing at most one ',' or '.' becomes a number base. If the character just before
        /// the caret is anything else, that single character is the base. Text before the base and
        /// after the caret becomes separate leaves around the new element in a Row. Example: "x12"
        /// with caret 3 and a square power gives Row("x", Power("12", "2")).
        /// </summary>
        private bool AddIndex(int currentIndex, HandleArguments handleArguments, Leaf index, bool sub, out IMathTreeElement mathTreeElement)
        {

            mathTreeElement = null;

            if (currentIndex == 0)
                return false;

            var fullText = Value ?? "";

            var baseText = "";
            var startAt = currentIndex - 1;

            bool separatorAdded = false;
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                var c = fullText[i];
                if (char.IsNumber(c))
                {
                    baseText = c.ToString() + baseText;
                    startAt = i;
                }
                else if (c == ',' || c == '.')
                {
                    // A second separator ends the number: "1.2.3" with the caret at the end takes
                    // "2.3" as the base and leaves "1." before it.
                    if (separatorAdded) break;
                    baseText = c.ToString() + baseText;
                    separatorAdded = true;
                    startAt = i;
                }
                else
                {
                    if (!string.IsNullOrEmpty(baseText))
                        break;
                    else
                    {
                        baseText = c.ToString();
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(baseText))
                return false;

            if (sub)
            {
                var newSubscript = new Subscript(new Leaf(baseText), index);

                // An empty exponent or subscript gets the caret inside it for typing; a pre-filled
                // one puts the caret before the new element.
                if (index.IsEmptyLeaf)
                    handleArguments.SetSelection(newSubscript.Index, CaretLocations.Inside);
                else
                    handleArguments.SetSelection(newSubscript, CaretLocations.Before);

                mathTreeElement = newSubscript;
            }
            else
            {
                var powNr = new Power(new Leaf(baseText), index);

                if (index.IsEmptyLeaf)
                    handleArguments.SetSelection(powNr.Index, CaretLocations.Inside);
                else
                    handleArguments.SetSelection(powNr, CaretLocations.Before);

                mathTreeElement = powNr;
            }

            // The pieces are cut from the unchanged _value; this leaf itself is not modified, and
            // the returned element replaces it.
            Leaf leaf2 = null;
            if (currentIndex != fullText.Length)
            {
                leaf2 = new Leaf(this._value.Substring(currentIndex));
            }

            Leaf leaf1 = null;
            if (startAt != 0)
            {
                leaf1 = new Leaf(this._value.Substring(0, startAt));
            }

            if (leaf1 != null || leaf2 != null)
            {
                var row = new Row();
                if (leaf1 != null)
                    row.Elements.Add(leaf1);

                row.Elements.Add(mathTreeElement);

                if (leaf2 != null)
                    row.Elements.Add(leaf2);

                mathTreeElement = row;
            }

            return true;
        }

        public override string ToString()
        {
            return _value;
        }

        public override List<IMathTreeElement> GetElements()
        {
            return new List<IMathTreeElement>() { this };
        }

        public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
        {
            return visitor.VisitLeaf(this, args);
        }

        protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
        {
        }

        /// <summary>
        /// Equal only when the base comparison succeeds and the Value strings match by ordinal
        /// equality.
        /// </summary>
        public override bool Compare(IMathTreeElement element)
        {
            if (!base.Compare(element))
                return false;

            if (((Leaf)element).Value != Value)
                return false;

            return true;
        }

        #region MathML

        /// <summary>
        /// Splits the text into style runs, then isolates each letter, or a whole "log", as its own
        /// token. One token yields a single mi or mn. Several tokens yield an mrow of mi for italic
        /// tokens and mn for upright ones. Example: "2x" gives mrow(mn 2, mi x). An empty value
        /// falls back to an mi holding the raw value.
        /// </summary>
        public override IXmlElement SaveMathML()
        {
            var chars = splitByNumbers();
            if (chars != null)
                chars = splitSymbols(chars);
            if (chars == null || chars.Count <= 1)
            {
                var firstChar = chars == null ? null : chars.FirstOrDefault();
                if (firstChar != null)
                    return new XmlElement(firstChar.Italic ? "mi" : "mn", firstChar.Chars);
                else
                    return new XmlElement("mi", ToString());
            }

            var mrow = new XmlElement("mrow");
            foreach (var @char in chars)
            {
                var xml = @char.Italic ? new XmlElement("mi", @char.Chars) : new XmlElement("mn", @char.Chars);
                mrow.Add(xml);
            }

            return mrow;
        }

        /// <summary>
        /// Groups consecutive characters by style: digits, parentheses and decimal separators are
        /// upright, all else italic. Example: "x1.5y" gives italic "x", upright "1.5" and italic
        /// "y". Returns null for empty text.
        /// </summary>
        private List<Characters> splitByNumbers()
        {
            var text = Value;
            if (string.IsNullOrEmpty(text))
                return null;

            var chars = new List<Characters>();
            Characters curr = null;
            for (int i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                var currIsItalic = !IsDecimalSeparator(ch) && IsItalic(ch);

                if (curr == null || curr.Italic != currIsItalic)
                {
                    if (curr != null) chars.Add(curr);
                    curr = new Characters(currIsItalic);
                }

                curr.Chars += ch.ToString();
            }

            if (curr != null && curr.Chars.Length > 0)
                chars.Add(curr);

            return chars;
        }

        /// <summary>
        /// Within each run, every letter becomes its own token, except that a case-insensitive
        /// "log" is kept whole. Non-letters between letters are gathered into one token. Example:
        /// italic "a+logx" gives "a", "+", "log" and "x".
        /// </summary>
        private List<Characters> splitSymbols(List<Characters> characters)
        {
            var symbols = new List<Characters>();

            for (int i = 0; i < characters.Count; i++)
            {
                var c = characters[i];
                if (string.IsNullOrEmpty(c.Chars))
                    continue;

                string curr = "";
                for (int j = 0; j < c.Chars.Length; j++)
                {
                    var symbol = c.Chars[j];
                    if (char.IsLetter(symbol))
                    {
                        string addLetter = Convert.ToString(symbol);
                        int keepSymbolsCount;
                        if (KeepTogether(j, c.Chars, out keepSymbolsCount))
                        {
                            addLetter = c.Chars.Substring(j, keepSymbolsCount);
                            // Skips the rest of the kept group; the loop's own increment supplies
                            // the final step.
                            j += keepSymbolsCount - 1;
                        }

                        if (curr.Any())
                        {
                            symbols.Add(new Characters(c.Italic) { Chars = curr });
                            curr = "";
                        }

                        symbols.Add(new Characters(c.Italic) { Chars = addLetter });
                    }
                    else
                        curr += Convert.ToString(symbol);
                }

                if (curr.Any())
                    symbols.Add(new Characters(c.Italic) { Chars = curr });
            }

            return symbols;
        }

        /// <summary>
        /// Only "log" is recognised, and it needs at least three characters left from currentIndex.
        /// </summary>
        private bool KeepTogether(int currentIndex, string chars, out int keepSymbolsCount)
        {
            if (chars.Length - currentIndex >= 3
                && chars.Substring(currentIndex, 3).StartsWith("log", StringComparison.InvariantCultureIgnoreCase))
            {
                keepSymbolsCount = 3;
                return true;
            }
            keepSymbolsCount = 0;
            return false;
        }

        internal static bool IsItalic(char symbol)
        {
            // Anything other than a numeric character or a parenthesis is italic, including
            // operators and spaces; char.IsNumber also accepts non-ASCII numerals.
            return !char.IsNumber(symbol) && symbol != '(' && symbol != ')';
        }

        internal static bool IsDecimalSeparator(char symbol)
        {
            return symbol == ',' || symbol == '.';
        }

        #endregion MathML

        public static XmlElement EmptyLeafMathML
        {
            // Returns a new element on every access, so each caller gets its own instance.
            get { return new XmlElement("mi", ""); }
        }

        /// <summary>
        /// Deletes selection range and returns true if could.
        /// </summary>
        /// <param name="arguments">Handle arguments.</param>
        /// <returns>True if deleted range, false otherwise.</returns>
        private bool DeleteSelectionRange(HandleArguments arguments)
        {
            // Acts only when both ends of a range lie in this leaf. The ends are ordered first, so
            // backward selections work too, and the caret collapses to the left end. Example:
            // "abcd" with start 3 and end 1 removes "bc", leaving "ad" with the caret at 1.
            if (arguments.Selection.IsRangeSelected
                && arguments.Selection.Start.MathTreeElement == arguments.Selection.End.MathTreeElement
                && arguments.Selection.End.MathTreeElement == this)
            {
                var text = Value ?? "";
                int left, right;
                if (arguments.Start.Index < arguments.End.Index)
                {
                    left = arguments.Start.Index;
                    right = arguments.End.Index;
                }
                else
                {
                    left = arguments.End.Index;
                    right = arguments.Start.Index;
                }

                arguments.SetSelection(this, left);
                Value = text.Remove(left, right - left);
                return true;
            }

            return false;
        }

        #endregion
    }
}
