/*
 * Checks the avatar on the account screen. Picking a photo from the gallery or the camera uploads
 * it, and both the account screen and the menu header show it. Removing it clears the server's
 * copy and brings back a drawn avatar. Drawn avatars show as 200x200, and a picked file shows at
 * the size given to TinyPng. ServerAvatar reads the server's store directly to compare bytes.
 */
using System.IO;
using System.Linq;
using Xunit;
using static MathPad.Tests.Device.Jobs13To17Steps;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 17: the user's avatar in UserSettingsActivity: shown, chosen or taken and uploaded, removed; the menu header follows.
    /// </summary>
    [Collection("Device")]
    public class UserSettingsTests
    {
        private readonly PhoneFixture _phones;

        public UserSettingsTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        /// <summary>
        /// Single fails unless exactly one stored user has this name.
        /// </summary>
        private byte[] ServerAvatar(string userName)
        {
            return _phones.Server.Store.Users.Single(u => u.UserName == userName).Avatar;
        }

        [Fact]
        public void GalleryPhoto_IsUploaded_AndShownInTheMenuHeader()
        {
            var photo = TinyPng(_phones.NewDataDirectory(), 2, 3);
            using (var phone = SignedIn(_phones, out var userName))
            {
                // No avatar on the server: one drawn from the user name.
                Assert.Contains("menuHeaderAvatar CircleImageView image 200x200", phone.Screen);
                var settings = phone.Send("tap menuHeaderAvatar");
                Assert.StartsWith("activity: UserSettingsActivity \"Account\"", settings);
                Assert.Contains("userSettingsAvatar CircleImageView image 200x200", settings);
                Assert.Contains("userSettingsUsername \"" + userName + "\"", settings);
                var choose = phone.Send("tap userSettingsAvatar");
                Assert.Contains("ChangePhotoButton \"Choose a photo\"", choose);
                // With no photo set, the remove option is not offered.
                Assert.DoesNotContain("RemovePhotoButton", choose);
                Assert.Contains("opened: chooser \"Select photo\": GET_CONTENT image/*", phone.Send("tap ChangePhotoButton"));
                // Picking the file uploads it, and the account screen shows it at its own size.
                Assert.Contains("userSettingsAvatar CircleImageView image 2x3", phone.Send("pick " + photo));
                // The server keeps exactly the bytes of the picked file.
                Assert.Equal(File.ReadAllBytes(photo), ServerAvatar(userName));
                Assert.Contains("menuHeaderAvatar CircleImageView image 2x3", phone.Send("menu home"));
            }
        }

        [Fact]
        public void UserNameWithTwoSpaces_GetsADrawnAvatar()
        {
            var api = _phones.Server.NewApi();
            // The name has two spaces in a row; a drawn avatar must still be produced for it.
            api.Register(new DaldeNex.ServiceContract.RegistrationDto { UserName = "Ann  Lee", Email = "ann.lee@mail.test", Password = "secret", Culture = "en" });
            using (var phone = InboxTests.SignedIn(_phones, api, "Ann  Lee"))
            {
                Assert.Contains("menuHeaderAvatar CircleImageView image 200x200", phone.Screen);
            }
        }

        [Fact]
        public void CameraPhoto_IsUploaded_FromServerNextTime_ThenRemoved()
        {
            var photo = TinyPng(_phones.NewDataDirectory(), 4, 5);
            using (var phone = SignedIn(_phones, out var userName))
            {
                phone.Send("tap menuHeaderAvatar");
                phone.Send("tap userSettingsAvatar");
                Assert.Contains("opened: IMAGE_CAPTURE", phone.Send("tap MakePhotoButton"));
                Assert.Contains("userSettingsAvatar CircleImageView image 4x5", phone.Send("pick " + photo));
                // Going back, the menu header already shows the new photo.
                Assert.Contains("menuHeaderAvatar CircleImageView image 4x5", phone.Send("back"));
                // Opened again, the screen shows the avatar from the server.
                Assert.Contains("userSettingsAvatar CircleImageView image 4x5", phone.Send("tap menuHeaderAvatar"));
                Assert.Contains("RemovePhotoButton \"Remove the photo\"", phone.Send("tap userSettingsAvatar"));
                // Removing the photo falls back to the drawn avatar, and the next line checks that
                // the server holds null.
                Assert.Contains("userSettingsAvatar CircleImageView image 200x200", phone.Send("tap RemovePhotoButton"));
                Assert.Null(ServerAvatar(userName));
                Assert.Contains("menuHeaderAvatar CircleImageView image 200x200", phone.Send("back"));
            }
        }
    }
}
