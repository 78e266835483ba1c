/*
 * Runs the first-start flow on one phone, then starts a second phone on the same data directory,
 * so the second start sees what the first one saved. Each Send returns the screen text drawn after
 * that command, and the asserts match pieces of it. Key codes for typing are Android's: 9 and 10
 * are the digits 2 and 3, 155 is the multiply key and 66 is Enter.
 */
using Xunit;
using static MathPad.Tests.Device.PhoneFixture;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 11: the welcome popup, the solver tour through its steps, then the banner; the help key restarts the tour.
    /// </summary>
    [Collection("Device")]
    public class SolverTourTests
    {
        /// <summary>
        /// Supplied by xUnit through the constructor; it hands out fresh data directories and
        /// started phones.
        /// </summary>
        private readonly PhoneFixture _phones;

        public SolverTourTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Welcome_ThenTourStepsOnKeys_ThenBanner_HelpRestarts()
        {
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                Assert.Contains("\"Welcome! Type a problem", phone.Send("screen"));
                Assert.Contains("showcase: \"This is where you type a problem.\" \"\" target main_input_math_editor [button]", phone.Send("dialog positive"));
                // Tapping the showcase moves the tour to its first step that waits for a key.
                Assert.Contains("showcase: \"Press 2.\" \"\" target key 2\n", phone.Send("tap showcase"));
                // A key the step does not wait for is swallowed.
                Assert.Contains("MathEditorView drew: Type a problem", phone.Send("key 8"));
                Assert.Contains("showcase: \"Press ×.\" \"\" target key ×\n", phone.Send("key 9"));
                Assert.Contains("showcase: \"Press 3.\" \"\" target key 3\n", phone.Send("key 155"));
                Assert.Contains("showcase: \"Press the button to solve the problem.\" \"\" target main_fab\n", phone.Send("key 10"));
                // The banner stays hidden while the tour runs.
                Assert.DoesNotContain("banner", phone.Screen);

                // Enter on the last step ends the tour, solves 2 · 3 and brings the banner in the
                // same screen.
                var done = phone.Send("key 66");
                Assert.DoesNotContain("showcase:", done);
                Assert.Contains("MathEditorView drew: 2 · 3 ⓘ@89,16 = 6\n", done);
                Assert.Contains("main_ad_view banner\n", done);

                // Key 200000 starts the tour again from its first step and hides the banner again.
                var again = phone.Send("key 200000");
                Assert.Contains("showcase: \"This is where you type a problem.\"", again);
                Assert.DoesNotContain("banner", again);
            }
            // Same data directory as the first start, so the finished tour is remembered and
            // neither the welcome popup nor the showcase comes back.
            using (var phone = _phones.Start(data))
            {
                var main = phone.Send("screen");
                Assert.DoesNotContain("showcase:", main);
                Assert.Contains("main_ad_view banner\n", main);
            }
        }
    }
}
