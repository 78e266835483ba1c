/*
 * Checks the change-action popup on a solved problem. After 2 x = 3 is solved, its more button
 * opens a dialog with a single row offering the other action. Picking that row closes the dialog
 * and posts a new solution under that action's title.
 */
using Xunit;
using static MathPad.Tests.Device.PhoneFixture;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 9: "More" on a solution lists the alternative actions; picking one solves again with it.
    /// </summary>
    [Collection("Device")]
    public class ChangeActionTests
    {
        /// <summary>
        /// Every test in the Device collection shares this one fixture, so each test starts its own
        /// phone on a new data folder.
        /// </summary>
        private readonly PhoneFixture _phones;

        public ChangeActionTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void More_ListsTheOtherAction_PickingItSolvesAgain()
        {
            using (var phone = _phones.StartPastTour())
            {
                Send(phone, "key 9", "key 52", "key 161", "key 10", "key 66");
                var popup = phone.Send("tap btnActionMoreExamples:0");
                Assert.Contains("dialog:\n    solver_change_action_popup_actions_list list, 1 rows\n      solver_change_action_text \"Move everything to the left side\"\n", popup);

                var solved = phone.Send("item solver_change_action_popup_actions_list 0");
                Assert.DoesNotContain("dialog:", solved);
                // The new solution passes through 2 x − 3 = 0 before reaching x = 3, and each ⓘ@
                // mark gives where an explanation icon was drawn between two steps.
                Assert.Contains("messageText \"Move everything to the left side\"\n    MathEditorLayout\n      MathEditorView drew: 2 x = 3 ⓘ@118,16 ⇔ 2 x − 3 = 0 ⓘ@356,16 ⇔ x = 3 — 2\n", solved);
            }
        }
    }
}
