/*
 * Starts the app on a phone with its own data directory and gets past the tour with PastTour. It
 * then checks that the About screen shows its title and product text and that Home returns to the
 * main screen, and that the share button opens a chooser with a plain-text SEND carrying the store
 * link.
 */
using Xunit;
using static MathPad.Tests.Device.Jobs13To17Steps;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 14: the About screen; job 16: sharing the store link.
    /// </summary>
    [Collection("Device")]
    public class AboutAndShareTests
    {
        private readonly PhoneFixture _phones;

        public AboutAndShareTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void About_ShowsProductNameAndVersion()
        {
            // A new data directory keeps anything saved by other tests out of this start, and
            // using disposes the phone when the test ends.
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                var about = phone.Send("menu nav_about");
                Assert.StartsWith("activity: AboutActivity \"About\"", about);
                Assert.Contains("textView2 \"MathStudio 5.0\"", about);
                Assert.StartsWith("activity: MainActivity", phone.Send("menu home"));
            }
        }

        [Fact]
        public void Share_SendsTheStoreLinkThroughTheChooser()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                PastTour(phone);
                Assert.Contains("opened: chooser \"Share via\": SEND text/plain SUBJECT=A math solver app TEXT=https://play.google.com/store/apps/details?id=ru.daldenex.mathpad\n",
                    phone.Send("tap main_share_button"));
            }
        }
    }
}
