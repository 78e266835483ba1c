using System.IO;
using Device;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Steps the tests of jobs 13 to 17 share: past the first-run popup and tour, signed in, a tiny image to pick.
    /// </summary>
    internal static class Jobs13To17Steps
    {
        /// <summary>
        /// The main screen after the welcome popup and the tour, whose Enter solves 2 × 3: the first solved problem.
        /// </summary>
        public static string PastTour(Phone phone)
        {
            phone.Send("screen");
            phone.Send("dialog positive");
            phone.Send("tap showcase");
            return Keys(phone, "9", "155", "10", "66");
        }

        public static string Keys(Phone phone, params string[] codes)
        {
            foreach (var code in codes)
            {
                phone.Send("key " + code);
            }
            return phone.Screen;
        }

        /// <summary>
        /// A phone where a user registered on the server has logged in with name and password.
        /// </summary>
        public static Phone SignedIn(PhoneFixture phones, out string userName)
        {
            phones.Server.SignedIn(out userName);
            var phone = phones.Start(phones.NewDataDirectory());
            phone.Send("screen");
            phone.Send("menu nav_login");
            phone.Send("type textView1 " + userName);
            phone.Send("type tvPassword secret");
            phone.Send("tap btnSignin");
            return phone;
        }

        /// <summary>
        /// A PNG file of the given size in the folder: the signature and the IHDR header, which is all a phone's Bitmap reads here.
        /// </summary>
        public static string TinyPng(string directory, int width, int height)
        {
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, "photo.png");
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52,
                0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 2, 0, 0, 0 });
            return path;
        }
    }
}
