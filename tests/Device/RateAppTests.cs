/*
 * Checks when the app sends the user to the store page: from the menu, from the rating popup that
 * follows solved problems, and after a five-star feedback. Store and Popup are the screen texts
 * the assertions look for. The popup tests start the app twice on one data folder, so the count of
 * solved problems carries over from the first start to the second.
 */
using System.Linq;
using Xunit;
using static MathPad.Tests.Device.Jobs13To17Steps;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 15: rating the app from the menu, from the popup after every 8th solved problem, and from five stars in feedback.
    /// </summary>
    [Collection("Device")]
    public class RateAppTests
    {
        private const string Store = "opened: VIEW market://details?id=ru.daldenex.mathpad\n";
        private const string Popup = "\"Do you like the app? Please rate it.\"";

        private readonly PhoneFixture _phones;

        public RateAppTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        /// <summary>
        /// Solves "2" count times; the screen after the last.
        /// </summary>
        private static string Solve(global::Device.Phone phone, int count)
        {
            // Each round types 2 and presses Enter, so one problem is solved per round.
            foreach (var unused in Enumerable.Range(0, count))
            {
                Keys(phone, "9", "66");
            }
            return phone.Screen;
        }

        [Fact]
        public void MenuItem_OpensTheStore()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                Assert.Contains(Store, phone.Send("menu nav_rate_app"));
            }
        }

        [Fact]
        public void Popup_NotOnFirstStart_ThenAtThe16thSolvedProblem_RateOpensTheStore()
        {
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                PastTour(phone);
                // The tour's problem plus seven makes 8 solved problems, yet no popup comes on the
                // first start.
                Assert.DoesNotContain(Popup, Solve(phone, 7));
            }
            using (var phone = _phones.Start(data))
            {
                phone.Send("screen");
                Assert.DoesNotContain(Popup, Solve(phone, 7));
                // Eight solved on each start makes the 16th problem, and that is where the popup
                // comes.
                var popup = Solve(phone, 1);
                Assert.Contains(Popup, popup);
                Assert.Contains("buttons: [positive: Rate] [negative: Cancel] [neutral: Never ask again]", popup);
                Assert.Contains(Store, phone.Send("dialog positive"));
            }
        }

        [Fact]
        public void NeverAsk_StopsThePopupAndTheFeedbackQuestion()
        {
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                PastTour(phone);
            }
            using (var phone = _phones.Start(data))
            {
                phone.Send("screen");
                // The first start solved only the tour's problem, so seven more make the 8th, and
                // on this second start the popup comes there.
                Assert.Contains(Popup, Solve(phone, 7));
                phone.Send("dialog neutral");
                // After Never ask again, five stars (touch at x 700) lead straight to the thanks
                // dialog instead of the store question.
                phone.Send("tap btnActionRate");
                phone.Send("touch ratingBar1 700 10");
                Assert.Contains("dialog: \"Thank you for your feedback!\"", phone.Send("tap button1"));
            }
        }

        [Fact]
        public void FiveStarsInFeedback_AskToRate_RateOpensTheStore()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                phone.Send("tap btnActionRate");
                // A touch at x 700 sets five of five stars, which brings up the store question
                // rather than the thanks.
                Assert.Contains("ratingBar1 rating 5/5", phone.Send("touch ratingBar1 700 10"));
                var ask = phone.Send("tap button1");
                Assert.Contains("\"Would you rate the app in the store?\"", ask);
                Assert.Contains("buttons: [positive: Rate] [negative: Not now] [neutral: Never ask]", ask);
                var back = phone.Send("dialog positive");
                Assert.StartsWith("activity: MainActivity", back);
                Assert.Contains(Store, back);
            }
        }
    }
}
