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
        private IMathTreeElement _tree = new Leaf();
        private readonly Selection _selection = new Selection();

        public EditorCoreTests()
        {
            Init.MeasuringContext = new FixedMeasuringContext();
            _selection.SetSelection(_tree, CaretLocations.Inside);
        }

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
                if (key is MathEditorCommands command)
                    Edit((e, a) => e.HandleCommand(command, a));
                else
                    Edit((e, a) => e.HandleTextInput((string)key, a));
            }
        }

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
            var tree = (MathTreeElement)new MathMLParser().Parse("<mrow><mn>2</mn><mo>⇔</mo><mn>3</mn></mrow>");
            var changed = 0;
            tree.Changed += (s, e) => changed++;
            tree.Measure(new CallContext(null));
            var afterFirst = changed;
            tree.Measure(new CallContext(null));
            Assert.Equal(afterFirst, changed);
        }

        private class FixedMeasuringContext : IMeasuringContext
        {
            public TextSize GetTextSize(string text, FontFamily fontFamily, FontStyle fontStyle, double fontSize)
            {
                return new TextSize { Size = new Size(0.6 * fontSize * (text ?? "").Length, fontSize), Baseline = 0.8 * fontSize };
            }
        }
    }
}
