/*
 * Sends feedback from a phone, then reads the server's stored feedback to check what arrived. Each
 * test starts on a new data folder and passes the welcome popup and tour first, so a solved
 * problem and its solve request already exist. The rate-button path and the cannot-solve path each
 * link the feedback to a solve request by its id. The third test stops a server of its own before
 * sending, to see the error toast and the form kept open.
 */
using System;
using System.Linq;
using Xunit;
using static MathPad.Tests.Device.Jobs13To17Steps;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 13: feedback from a solution's rate button or a "can't solve" message.
    /// </summary>
    [Collection("Device")]
    public class FeedbackTests
    {
        private readonly PhoneFixture _phones;

        public FeedbackTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void RateButton_SendsStarsAndMessageWithTheRequestId()
        {
            // The random suffix makes the message unique, so Single finds only this test's
            // feedback in the shared store.
            var message = "Nice steps " + Guid.NewGuid().ToString("N");
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                Assert.StartsWith("activity: FeedbackActivity \"Feedback\"", phone.Send("tap btnActionRate"));
                // A touch at x 300 on the rating bar sets three of five stars.
                Assert.Contains("ratingBar1 rating 3/5", phone.Send("touch ratingBar1 300 10"));
                phone.Send("type editText1 " + message);
                Assert.Contains("dialog: \"Thank you for your feedback!\"", phone.Send("tap button1"));
                Assert.StartsWith("activity: MainActivity \"Solver\"", phone.Send("dialog neutral"));
            }
            var store = _phones.Server.Store;
            var feedback = store.Feedbacks.Single(f => f.Message == message);
            Assert.Equal(3, feedback.Stars);
            // The rated solution is the tour's 2 × 3, so the request it points to holds the number
            // 3 as MathML.
            Assert.Contains("<mn>3</mn>", store.SolveRequests[feedback.RequestId]);
        }

        [Fact]
        public void CannotSolveMessage_EmptyFormShowsHint_ThenSendsWithTheRequestId()
        {
            var message = "Please solve x·x=2 " + Guid.NewGuid().ToString("N");
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                Assert.Contains("\"Sorry, I cannot solve this problem yet. Tap here to tell us about it.\"", Keys(phone, "52", "155", "52", "161", "9", "66"));
                Assert.StartsWith("activity: FeedbackActivity", phone.Send("tap messageText:3"));
                Assert.Contains("dialog: \"Rate the app or write a message before sending.\"", phone.Send("tap button1"));
                phone.Send("dialog neutral");
                phone.Send("type editText1 " + message);
                Assert.Contains("Thank you for your feedback!", phone.Send("tap button1"));
            }
            var store = _phones.Server.Store;
            var feedback = store.Feedbacks.Single(f => f.Message == message);
            // No star was touched, so the stored rating is 0, and the linked request is the
            // unsolved one with x.
            Assert.Equal(0, feedback.Stars);
            Assert.Contains("<mi>x</mi>", store.SolveRequests[feedback.RequestId]);
        }

        [Fact]
        public void ServerGone_ShowsErrorToast_FormStaysForARetry()
        {
            // A separate server, so disposing it below leaves the shared one running for the other
            // tests.
            var server = new EduServer.EduServerFixture();
            using (var phone = _phones.Start(_phones.NewDataDirectory(), server.BaseUrl))
            {
                PastTour(phone);
                phone.Send("tap btnActionRate");
                phone.Send("type editText1 Hello");
                server.Dispose();
                var screen = phone.Send("tap button1");
                Assert.Contains("toast: An error occurred.", screen);
                Assert.StartsWith("activity: FeedbackActivity", screen);
                Assert.Contains("button1 button \"Send\"\n", screen);
            }
        }
    }
}
