/*
 * Opens the examples list twice: first by tapping a chat message's link, then with the examples
 * key from the solver. Tapping a row goes back to the solver with that example solved in steps.
 */
using Xunit;
using static MathPad.Tests.Device.PhoneFixture;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 10: the examples list from the chat's link and from the examples key; picking one solves it.
    /// </summary>
    [Collection("Device")]
    public class ExamplesTests
    {
        private readonly PhoneFixture _phones;

        public ExamplesTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void LinkAndKey_OpenTheExamples_PickingOneSolvesIt()
        {
            using (var phone = _phones.StartPastTour())
            {
                var list = phone.Send("tap messageText:1");
                Assert.StartsWith("activity: ExamplesActivity \"Examples\"\n  listView2 list, 5 rows\n", list);
                Assert.Contains("MathEditorView drew: 2 x + 3 = 7\n", list);

                // Row 3 is 2 x + 3 = 7, as the solved result shows; row 0 further down gives 12 +
                // 3 × 4.
                var solved = phone.Send("tap linearLayout1:3");
                Assert.StartsWith("activity: MainActivity \"Solver\"", solved);
                Assert.Contains("MathEditorView drew: 2 x + 3 = 7 ⓘ@170,16 ⇔ 2 x = 4 ⓘ@356,16 ⇔ x = 2\n", solved);

                // The key reopens the same five-row list straight from the solver screen.
                Assert.StartsWith("activity: ExamplesActivity \"Examples\"\n  listView2 list, 5 rows\n", phone.Send("key 200004"));
                Assert.Contains("MathEditorView drew: 12 + 3 × 4 ⓘ@162,16 = 12 + 12 ⓘ@362,16 = 24\n", phone.Send("tap linearLayout1:0"));
            }
        }
    }
}
