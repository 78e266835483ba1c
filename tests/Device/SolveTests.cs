/*
 * Drives the solver with editor keys and checks the chat of problems and solutions it builds. Each
 * test starts past the tour, so the chat already holds the tour's problem and answer, and formula
 * indexes in touches count those first. The tests cover a solve started by the round button, the
 * explanation dialog behind an icon, and a formula copied back by tapping it, also after old
 * messages are trimmed. They also cover the validation popup for bad input and the message for a
 * problem the server cannot solve.
 */
using Xunit;
using static MathPad.Tests.Device.PhoneFixture;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 8: solving from the editor, the explanation popup between two steps, a chat formula copied back; the
    /// validation popup's messages and "no solution".
    /// </summary>
    [Collection("Device")]
    public class SolveTests
    {
        private readonly PhoneFixture _phones;

        public SolveTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void RoundButton_SolvesInSteps_IconExplains_ChatFormulaCopies()
        {
            using (var phone = _phones.StartPastTour())
            {
                // The round button solves like Enter: the problem shows, then its steps, and the
                // editor is emptied.
                var solved = Send(phone, "key 9", "key 162", "key 52", "key 156", "key 8", "key 163", "key 161", "key 13", "tap main_fab");
                Assert.Contains("      MathEditorView drew: 2 ( x − 1 ) = 6\n    messageText \"Solve the equation\"\n", solved);
                Assert.Contains("MathEditorView drew: 2 ( x − 1 ) = 6 ⓘ@191,16 ⇔ 2 x = 8 ⓘ@378,16 ⇔ x = 4\n", solved);
                Assert.Contains("main_input_math_editor MathEditorLayout\n    MathEditorView drew: Type a problem\n", solved);

                // The icon between the second and the third step (formulas: 0 the tour's, 1 its answer, 2 ours, 3 the answer).
                var explained = phone.Send("touch layoutMathMessage:3 390 25");
                Assert.Contains("dialog:\n    mathEditorLayout1 MathEditorLayout\n      MathEditorView drew: 2 x = 8 ⇔ x = 4\n", explained);
                Assert.Contains("\"Divide both sides by \"", explained);

                phone.Send("dialog positive");
                // Chat row 4 holds this problem's formula, and tapping it puts the formula back
                // into the editor.
                Assert.Contains("main_input_math_editor MathEditorLayout\n    MathEditorView drew: 2 ( x − 1 ) = 6\n", phone.Send("item chat_listView 4"));
            }
        }

        [Fact]
        public void ChatFormulaTapped_AfterOldProblemsAreTrimmed_CopiesThatFormula()
        {
            using (var phone = _phones.StartPastTour())
            {
                // Ten more problems, 1 + 1 to 10 + 1; the eleventh on the chat trims the tour's problem and the greeting.
                for (var digit = 8; digit <= 16; digit++)
                {
                    // Keys 8 to 16 give the digits 1 to 9, each followed by + 1 and Enter.
                    Send(phone, "key " + digit, "key 157", "key 8", "key 66");
                }
                // Keys 8 then 7 type 10, which makes this the tenth added problem.
                Send(phone, "key 8", "key 7", "key 157", "key 8", "key 66");

                // Formulas: two a problem, so 16 is the own formula of the ninth one, 9 + 1, shown before the trim.
                Assert.Contains("main_input_math_editor MathEditorLayout\n    MathEditorView drew: 9 + 1\n",
                    phone.Send("touch layoutMathMessage:16 5 5"));
            }
        }

        [Fact]
        public void Enter_OnAnInvalidFormula_ShowsItsMessage_AndKeepsIt()
        {
            using (var phone = _phones.StartPastTour())
            {
                // An empty editor is refused with a popup.
                Assert.Contains("popup_invalid_input_message \"Enter an expression.\"", phone.Send("key 66"));
                phone.Send("dialog positive");
                Assert.Contains("popup_invalid_input_message \"Fill in all empty boxes.\"", Send(phone, "key 9", "key 154", "key 66"));
                phone.Send("dialog positive");
                Assert.Contains("popup_invalid_input_message \"Operation without arguments\"", Send(phone, "key 157", "key 66"));
                phone.Send("dialog positive");
                Assert.Contains("popup_invalid_input_message \"Expression cannot end with +\"", Send(phone, "key 67", "key 157", "key 66"));
                phone.Send("dialog positive");
                Assert.Contains("popup_invalid_input_message \"Expression cannot end with (\"", Send(phone, "key 67", "key 162", "key 66"));
                phone.Send("dialog positive");
                Assert.Contains("popup_invalid_input_message \"Number of open and close parentheses do not match\"",
                    Send(phone, "key 67", "key 67", "key 162", "key 154", "key 9", "key 66"));
                phone.Send("dialog positive");
                // The editor now holds ) 2: the begin-with message shows, the formula stays, and
                // no Thinking text appears.
                var last = Send(phone, "key 67", "key 67", "key 67", "key 163", "key 9", "key 66");
                Assert.Contains("popup_invalid_input_message \"Expression cannot begin with )\"", last);
                Assert.Contains("main_input_math_editor MathEditorLayout\n    MathEditorView drew: ) 2\n", last);
                Assert.DoesNotContain("Thinking", last);
            }
        }

        [Fact]
        public void Enter_OnWhatTheServerCannotSolve_SaysSo()
        {
            using (var phone = _phones.StartPastTour())
            {
                // x · x = 4 passes validation and reaches the server, whose answer is the
                // cannot-solve message under the formula.
                var screen = Send(phone, "key 52", "key 155", "key 52", "key 161", "key 11", "key 66");
                Assert.Contains("MathEditorView drew: x · x = 4\n    messageText \"Sorry, I cannot solve this problem yet. Tap here to tell us about it.\"\n", screen);
            }
        }
    }
}
