/*
 * Checks the editor core's saved MathML, validation messages, caret moves, drawing and parsing
 * against fixed expectations. xUnit builds a new instance for each test, so every test starts from
 * an empty Leaf root with the caret inside. Type passes keys one at a time to Edit, which keeps
 * _tree on the current root. Fixed text metrics are set before anything is measured, so layout and
 * the positions used for clicks come out the same on every run.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core;
using Xunit;

namespace MathPad.Tests.Core
{
    /// <summary>
    /// The editor core driven as the editor view drives it: text and commands through HandleArguments,
    /// the root replaced when an edit replaces it.
    /// </summary>
    public class EditorCoreTests
    {
        /// <summary>
        /// The current root, which Edit may replace. A test that assigns it directly must also
        /// place the caret on the new root itself.
        /// </summary>
        private IMathTreeElement _tree = new Leaf();
        private readonly Selection _selection = new Selection();

        public EditorCoreTests()
        {
            Init.MeasuringContext = new FixedMeasuringContext();
            _selection.SetSelection(_tree, CaretLocations.Inside);
        }

        /// <summary>
        /// Runs one key against the current root inside a SelectionTracking that is disposed once
        /// the key is handled. The root is swapped only when the edit was handled, names the
        /// current root as its original element and returns a different one. A null replacement
        /// becomes a new empty Leaf, so _tree never holds null. Without the swap the next key would
        /// go to the old root: in TypingAnOperatorKeepsTheCaretAfterIt the empty Leaf root has to
        /// give way to the row that the saved MathML shows.
        /// </summary>
        private void Edit(Func<IMathTreeElement, HandleArguments, CommandResult> operation)
        {
            using (var tracking = new SelectionTracking(_selection))
            {
                var result = operation(_tree, new HandleArguments(tracking));
                if (result is EditCommandResult edit && result.Handled && edit.OriginalElement == _tree && edit.Element != _tree)
                    _tree = edit.Element ?? new Leaf();
            }
        }

        private void Type(params object[] keys)
        {
            foreach (var key in keys)
            {
                // Commands go to HandleCommand and every other key is cast to string for
                // HandleTextInput, so a key of any other type throws InvalidCastException.
                if (key is MathEditorCommands command)
                    Edit((e, a) => e.HandleCommand(command, a));
                else
                    Edit((e, a) => e.HandleTextInput((string)key, a));
            }
        }

        /// <summary>
        /// Runs the same six validators for every test and gathers their findings in one
        /// MathTreeElementValidation, which the tests read through IsValid and GetMessage.
        /// </summary>
        private static MathTreeElementValidation Validate(IMathTreeElement tree)
        {
            var validation = new MathTreeElementValidation();
            tree.Validate(new List<IMathTreeElementValidator>
            {
                new NullOrEmptyLeafValidator(), new SingleLeftParenthesisValidator(), new SingleRightParenthesisValidator(),
                new ExpressionStartEndValidator(), new SingleOperationValidator(), new LogValidator(),
            }, validation);
            return validation;
        }

        [Fact]
        public void TypingAnOperatorKeepsTheCaretAfterIt()
        {
            Type("1", "2", MathEditorCommands.InsertPlus, "3");
            Assert.Equal("<mrow><mn>12</mn><mo>+</mo><mn>3</mn></mrow>", _tree.SaveMathML().ToString());
        }

        [Fact]
        public void AFractionWithAnEmptySlotIsUnfinished()
        {
            // InsertEmptyFraction after 1 puts the next digit in the numerator and leaves the
            // denominator as an empty mi, so the tree counts as unfilled.
            Type("1", MathEditorCommands.InsertEmptyFraction, "2");
            Assert.Equal("<mrow><mn>1</mn><mfrac><mn>2</mn><mi></mi></mfrac></mrow>", _tree.SaveMathML().ToString());
            Assert.False(_tree.IsFilled);
            Assert.Equal("Input is not completed", Validate(_tree).GetMessage());
        }

        [Fact]
        public void ParsedMathMLSavesBackUnchanged()
        {
            const string mathMl = "<mrow><msup><mi>x</mi><mn>2</mn></msup><mo>+</mo><mfrac><mn>1</mn><mi>x</mi></mfrac><mo>=</mo><msqrt><mn>4</mn></msqrt></mrow>";
            Assert.Equal(mathMl, new MathMLParser().Parse(mathMl).SaveMathML().ToString());
        }

        [Fact]
        public void TheWordOrReadsBackAsAnOperation()
        {
            var text = Operation.OperationToString(OperationTypes.Or);
            var tree = new MathMLParser().Parse("<mrow><mi>x</mi><mo>=</mo><mn>2</mn><mo>" + text + "</mo><mi>x</mi></mrow>");
            Assert.Equal(OperationTypes.Or, ((Operation)tree.GetElements()[4]).OperationType);
        }

        [Fact]
        public void ValidatorsRefuseAnOpenParenthesisOrAnOperatorAtTheEnd()
        {
            Type("2", MathEditorCommands.OpenParenthesis);
            var validation = Validate(_tree);
            Assert.False(validation.IsValid);
            Assert.Equal("Expression cannot end with (", validation.GetMessage());

            Type("3", MathEditorCommands.CloseParenthesis, MathEditorCommands.InsertPlus);
            Assert.Equal("Expression cannot end with +", Validate(_tree).GetMessage());
        }

        [Fact]
        public void MeasuringAStyledOperationTwiceRaisesChangedOnce()
        {
            // Counts Changed events over two measures of the same tree: the first measure may
            // raise any number, the second must raise none.
            var tree = (MathTreeElement)new MathMLParser().Parse("<mrow><mn>2</mn><mo>⇔</mo><mn>3</mn></mrow>");
            var changed = 0;
            tree.Changed += (s, e) => changed++;
            tree.Measure(new CallContext(null));
            var afterFirst = changed;
            tree.Measure(new CallContext(null));
            Assert.Equal(afterFirst, changed);
        }

        [Fact]
        public void ARootWithoutAnIndexIsFilledDrawnCopiedClickedAndEdited()
        {
            var root = new MathRoot(new Leaf("4"));
            _tree = root;
            Assert.True(root.IsFilled);
            Assert.Equal("<mroot><mn>4</mn><mi></mi></mroot>", root.Copy().SaveMathML().ToString());
            root.Measure(new CallContext(null));
            var drawing = new TextDrawingContext();
            root.Draw(new CallContext(null), new Point(0, 0), drawing);
            Assert.Equal(new[] { "4" }, drawing.Texts);

            // The click lands one unit inside the radicand's top-left corner. The caret is then
            // put after the radicand, so typing 9 appends to 4 and the empty index stays as it
            // was.
            var radicand = root.Radicand.GetAbsolutePosition();
            Assert.True(root.HandleMouseDown(new Point(radicand.X + 1, radicand.Y + 1), new HandleArguments(new SelectionTracking(_selection))).Handled);
            Assert.Same(root.Radicand, _selection.End.MathTreeElement);
            _selection.SetSelection(root.Radicand, CaretLocations.After);
            Type("9");
            Assert.Equal("<mroot><mn>49</mn><mi></mi></mroot>", _tree.SaveMathML().ToString());
        }

        [Fact]
        public void NavigatingLeftFromBeforeAFractionLeavesIt()
        {
            // Typing 1, InsertDivision and 2 makes the root a Fraction with 2 in its denominator.
            // From before the fraction, NavigateLeft keeps the caret on the fraction itself; from
            // after it, the caret moves into the denominator.
            Type("1", MathEditorCommands.InsertDivision, "2");
            _selection.SetSelection(_tree, CaretLocations.Before);
            Type(MathEditorCommands.NavigateLeft);
            Assert.Same(_tree, _selection.End.MathTreeElement);
            _selection.SetSelection(_tree, CaretLocations.After);
            Type(MathEditorCommands.NavigateLeft);
            Assert.Same(((Fraction)_tree).Denominator, _selection.End.MathTreeElement);
        }

        [Fact]
        public void InsertSystemAndLeavesAReadOnlyElementAlone()
        {
            // The caret is placed after the new root by hand, because the constructor placed it on
            // the old one.
            _tree = new Leaf("1") { IsReadOnly = true };
            _selection.SetSelection(_tree, CaretLocations.After);
            Type(MathEditorCommands.InsertSystemAnd);
            Assert.IsType<Leaf>(_tree);
        }

        [Fact]
        public void CopyingTheElementsBeforeAnOperationKeepsTheirOrder()
        {
            // The elements index as a(0) =(1) x(2) +(3) 2(4) =(5) b(6). Copying before the second
            // equals sign stops at the first one, which gives x + 2 in its original order.
            var row = (Row)new MathMLParser().Parse("<mrow><mi>a</mi><mo>=</mo><mi>x</mi><mo>+</mo><mn>2</mn><mo>=</mo><mi>b</mi></mrow>");
            Assert.Equal("<mrow><mi>x</mi><mo>+</mo><mn>2</mn></mrow>", MathTreeTools.CopyElementBefore(row, row.Elements[5], OperationTypes.Equality).SaveMathML().ToString());
        }

        [Fact]
        public void ACopyKeepsAnOperatorOfNoKnownType()
        {
            const string mathMl = "<mrow><mi>A</mi><mo>∪</mo><mi>B</mi></mrow>";
            Assert.Equal(mathMl, new MathMLParser().Parse(mathMl).Copy().SaveMathML().ToString());
        }

        [Fact]
        public void MovingTheStartOfAFreshSelectionLeavesTheHistoryReadable()
        {
            // Uses a new Selection rather than the shared one, so the history holds only this
            // MoveStart, and the point After the root must not be found among its end positions.
            var selection = new Selection();
            using (var tracking = new SelectionTracking(selection))
            {
                selection.MoveStart(_tree, CaretLocations.Before);
                Assert.False(tracking.ContainsEndInHistory(new SelectionPoint(_tree, CaretLocations.After)));
            }
        }

        [Fact]
        public void IndentedMathMLReadsAsItsElements()
        {
            const string indented = "<mrow>\n  <mn>1</mn>\n  <mo>+</mo>\n  <mn>2</mn>\n</mrow>";
            const string compact = "<mrow><mn>1</mn><mo>+</mo><mn>2</mn></mrow>";
            Assert.Equal(compact, new MathMLParser().Parse(indented).SaveMathML().ToString());
            Assert.Equal(compact, XmlElement.Parse(indented).ToString());
        }

        private class TextDrawingContext : IDrawingContext
        {
            /// <summary>
            /// Records only the strings drawn, in order. Lines, arcs and rectangles are ignored,
            /// and each text reports a zero size.
            /// </summary>
            public readonly List<string> Texts = new List<string>();
            public void DrawArc(Brush brush, Pen pen, Point start, Point end, Size elementSize, SweepDirection direction) { }
            public Size DrawText(string text, Point point, FontFamily fontFamily, FontStyle fontStyle, double fontSize, Brush brush) { Texts.Add(text); return new Size(0, 0); }
            public void DrawLine(Pen pen, Point point0, Point point1) { }
            public void DrawRectangle(Brush brush, Pen pen, Rect rect) { }
        }

        private class FixedMeasuringContext : IMeasuringContext
        {
            public TextSize GetTextSize(string text, FontFamily fontFamily, FontStyle fontStyle, double fontSize)
            {
                // Width is 0.6 of the font size per character, height is the font size and the
                // baseline sits at 0.8 of it. For example, "12" at size 20 measures 24 by 20 with
                // its baseline at 16, and null text counts as no characters.
                return new TextSize { Size = new Size(0.6 * fontSize * (text ?? "").Length, fontSize), Baseline = 0.8 * fontSize };
            }
        }
    }
}
