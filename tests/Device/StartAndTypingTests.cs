/*
 * Checks the first start of the app: the splash screen, then the solver screen with its welcome
 * popup. It also checks typing on the solver keyboard once the tour is done, and a start with an
 * unreachable server. A test reuses one data directory across two starts when it needs state saved
 * by the first run. Key codes sent through Keys follow Android's codes for digits, letters and
 * numpad keys.
 */
using Xunit;

namespace MathPad.Tests.Device
{
    [Collection("Device")]
    public class StartAndTypingTests
    {
        private readonly PhoneFixture _phones;

        public StartAndTypingTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Start_ShowsSplashThenSolverWithWelcomePopup()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                // Before any Send, phone.Screen still holds the splash; the first "screen" command
                // returns the screen that follows it.
                Assert.StartsWith("activity: StartupActivity", phone.Screen);
                Assert.Contains("VersionTextView", phone.Screen);

                var main = phone.Send("screen");
                Assert.StartsWith("activity: MainActivity \"Solver\"", main);
                Assert.Contains("Type a problem on the keyboard below", main);
                Assert.Contains("\"Show me examples\"", main);
                Assert.Contains("MathEditorView drew: Type a problem", main);
                Assert.Contains("main_custom_keyboard_view keyboard minority_keyboard: 7 8 9", main);
                Assert.Contains("\"Welcome! Type a problem", main);
                Assert.Contains("[positive: OK]", main);
            }
        }

        [Fact]
        public void Keys_TypeAFormula_SecondStartHasNoWelcome()
        {
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                // Leaves the splash so the welcome popup can be answered.
                phone.Send("screen");
                Assert.Contains("showcase: \"This is where you type a problem.\"", phone.Send("dialog positive"));
                // The solver tour waits for 2, x, 3 and Enter; then the editor is free.
                phone.Send("tap showcase");
                // 9, 155, 10 and 66 type 2, ×, 3 and Enter, which ends the tour, so the second
                // start finds it done.
                Keys(phone, "9", "155", "10", "66");
            }
            using (var phone = _phones.Start(data))
            {
                var main = phone.Send("screen");
                Assert.DoesNotContain("Welcome!", main);
                Assert.DoesNotContain("showcase:", main);
                // 9 is 2, 52 is x, 157 is plus, 10 is 3, 161 is equals and 13 is 6, giving the
                // drawn 2 x + 3 = 6.
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6\n", Keys(phone, "9", "52", "157", "10", "161", "13"));
                // From here each assert checks the drawing after the listed codes; the digit keys
                // 8 and 9 appear in the placeholders as 1 and 2.
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6 □ — □\n", Keys(phone, "200002", "100001"));
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6 1 — □\n", Keys(phone, "200003", "8"));
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6 1 □ — □\n", Keys(phone, "200002", "100002"));
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6 1 2 — □\n", Keys(phone, "200003", "9"));
                // 67, Android's delete key, removes the 2 just typed and leaves an empty
                // placeholder in its place.
                Assert.Contains("MathEditorView drew: 2 x + 3 = 6 1 □ — □\n", Keys(phone, "67"));
            }
        }

        /// <summary>
        /// Sends each code as a key press in order and returns the screen after the last one; with
        /// no codes it returns the current screen.
        /// </summary>
        private static string Keys(global::Device.Phone phone, params string[] codes)
        {
            foreach (var code in codes)
            {
                phone.Send("key " + code);
            }
            return phone.Screen;
        }

        [Fact]
        public void Start_WithoutServer_EndsSignedOutOnMainScreen()
        {
            // ClosedPortUrl points the app at a port nothing listens on, so the sign-in at start
            // cannot succeed and the menu offers Log in rather than Log out.
            using (var phone = _phones.Start(_phones.NewDataDirectory(), PhoneFixture.ClosedPortUrl()))
            {
                var main = phone.Send("screen");
                Assert.StartsWith("activity: MainActivity \"Solver\"", main);
                Assert.Contains("nav_login \"Log in\"", main);
                Assert.DoesNotContain("nav_logout", main);
            }
        }
    }
}
