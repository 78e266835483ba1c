using Xunit;
using static MathPad.Tests.Device.PhoneFixture;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 7: every kind of key reaches the editor, the layout keys switch keyboards, a touch moves the caret.
    /// </summary>
    [Collection("Device")]
    public class EditFormulaTests
    {
        private readonly PhoneFixture _phones;

        public EditFormulaTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Keys_EditAFormula_LayoutKeysSwitch_TouchMovesTheCaret()
        {
            using (var phone = _phones.StartPastTour())
            {
                Assert.Contains("MathEditorView drew: 2 ( x − 1 ) + 3 · 4 = 0\n",
                    Send(phone, "key 9", "key 162", "key 52", "key 156", "key 8", "key 163", "key 157", "key 10", "key 155", "key 11", "key 161", "key 7"));
                Assert.Contains("keyboard minority_keyboard2: q w e", Send(phone, "key 200001"));
                Assert.Contains("MathEditorView drew: 2 ( x − 1 ) + 3 · 4 = 0 a\n", Send(phone, "key 29"));
                Assert.Contains("keyboard minority_keyboard: 7 8 9", Send(phone, "key 200001"));
                Assert.Contains("keyboard minority_keyboard7: a/b", Send(phone, "key 200002"));
                Assert.Contains("= 0 a > π∞! ≥ < ≤\n", Send(phone, "key 100004", "key 100012", "key 100013", "key 100014", "key 100006", "key 100005", "key 100007"));
                Assert.Contains("≤ □ — □\n", Send(phone, "key 100001"));
                Assert.Contains("keyboard minority_keyboard: 7 8 9", Send(phone, "key 200003"));
                Assert.Contains("≤ 5 — □\n", Send(phone, "key 12"));

                // Back to an empty editor, then power, subscript and square root.
                var screen = phone.Screen;
                while (!screen.Contains("MathEditorView drew: Type a problem"))
                {
                    screen = phone.Send("key 67");
                }
                Assert.Contains("drew: 2 □\n", Send(phone, "key 9", "key 200002", "key 100002"));
                Assert.Contains("drew: 2 3 x □\n", Send(phone, "key 200003", "key 10", "key 52", "key 200002", "key 100011"));
                Assert.Contains("drew: 2 3 x 1\n", Send(phone, "key 200003", "key 8"));
                Assert.Contains("drew: 2 3 x — 1\n", Send(phone, "key 200002", "key 100003"));

                // A touch at the start of "123" puts the caret before it, one after its first digit puts it there.
                Send(phone, "key 67", "key 67", "key 67", "key 67", "key 67", "key 67", "key 200003", "key 8", "key 9", "key 10");
                Assert.Contains("drew: 23\n", Send(phone, "touch main_input_math_editor 2 20", "key 112"));
                Assert.Contains("drew: 3\n", Send(phone, "touch main_input_math_editor 20 20", "key 67"));

                // A touch below "123", left of its right end (70 px is 35 dp), puts the caret before it too.
                Assert.Contains("drew: 23\n", Send(phone, "key 8", "key 9", "touch main_input_math_editor 70 45", "key 112"));
            }
        }
    }
}
