/*
 * Drives the app's account screens on phones started through the shared fixture and checks the
 * screen text the phone reports after each command. Users are made either through the server API
 * or by the app itself, with fresh random names, so tests do not share accounts. A test that must
 * keep its sign-in across starts reuses one data directory. Two tests change server state, the API
 * version and a stored password, and the version is put back in a finally block.
 */
using System;
using DaldeNex.ServiceContract;
using Xunit;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Jobs 1 to 6: the start's update check and auto-login, log in, register, external login and linking, log out.
    /// </summary>
    [Collection("Device")]
    public class AccountsTests
    {
        private readonly PhoneFixture _phones;

        public AccountsTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        private string NewUser()
        {
            var userName = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            _phones.Server.NewApi().Register(new RegistrationDto { UserName = userName, Email = userName + "@mail.test", Password = "secret", Culture = "en" });
            return userName;
        }

        /// <summary>
        /// Sends the commands in order, ignores each reply and returns the phone's screen after the
        /// last one. global:: is needed because inside MathPad.Tests.Device the name Device would
        /// resolve to this namespace.
        /// </summary>
        private static string Send(global::Device.Phone phone, params string[] commands)
        {
            foreach (var command in commands)
            {
                phone.Send(command);
            }
            return phone.Screen;
        }

        private static void AssertSignedIn(string screen, string userName, string email)
        {
            Assert.StartsWith("activity: MainActivity \"Solver\"", screen);
            Assert.Contains("menuHeaderUserName \"" + userName + "\"", screen);
            Assert.Contains("menuHeaderUserEmail \"" + email + "\"", screen);
            Assert.Contains("nav_logout \"Log out\"", screen);
            Assert.DoesNotContain("nav_login", screen);
        }

        [Fact]
        public void Start_ServerVersionAbove5_ShowsUpdateRequiredAndStays()
        {
            // The server reports API version 6.0 during this test. The finally block clears it, so
            // later tests in the collection see the server's usual version.
            _phones.Server.SetApiVersion("6.0");
            try
            {
                using (var phone = _phones.Start(_phones.NewDataDirectory()))
                {
                    var screen = phone.Send("wait 5000");
                    Assert.StartsWith("activity: StartupActivity", screen);
                    Assert.Contains("\"A new version is required. Please update the app.\"", screen);
                    Assert.Contains("[positive: Update]", screen);
                    // Accepting the dialog opens the store page through a market link and leaves
                    // the app for the home screen.
                    screen = phone.Send("dialog positive");
                    Assert.Contains("opened: VIEW market://details?id=", screen);
                    Assert.StartsWith("home screen", screen);
                }
            }
            finally
            {
                _phones.Server.SetApiVersion(null);
            }
        }

        [Fact]
        public void Login_SignsIn_NextStartSignsInByItself()
        {
            var userName = NewUser();
            // Both starts share this data directory, so the second start finds what the first
            // saved after signing in and shows the signed-in screen with no command but screen.
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                var screen = Send(phone, "screen", "menu nav_login", "type textView1 " + userName, "type tvPassword secret", "tap btnSignin");
                AssertSignedIn(screen, userName, userName + "@mail.test");
            }
            using (var phone = _phones.Start(data))
            {
                AssertSignedIn(phone.Send("screen"), userName, userName + "@mail.test");
            }
        }

        [Fact]
        public void Login_Checks_EmptyName_EmptyPassword_WrongPassword()
        {
            var userName = NewUser();
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                Assert.Contains("toast: Enter your user name.", Send(phone, "screen", "menu nav_login", "tap btnSignin"));
                // Fields keep what was typed between taps, so each step fills one more field and
                // the next check is reported: name, then password, then the server's refusal of
                // the wrong password.
                Assert.Contains("toast: Enter your password.", Send(phone, "type textView1 " + userName, "tap btnSignin"));
                var screen = Send(phone, "type tvPassword wrong", "tap btnSignin");
                Assert.StartsWith("activity: LoginActivity", screen);
                Assert.Contains("toast: Wrong user name or password.", screen);
            }
        }

        [Fact]
        public void Login_SavedLoginRefusedAtStart_FilledInFormShowsRefusal()
        {
            var userName = NewUser();
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                Send(phone, "screen", "menu nav_login", "type textView1 " + userName, "type tvPassword secret", "tap btnSignin");
            }
            // The server's Store is changed under its Lock while no phone runs, so the saved
            // password no longer matches at the next start.
            lock (_phones.Server.Store.Lock)
            {
                _phones.Server.Store.FindUser(userName).Password = "changed";
            }
            using (var phone = _phones.Start(data))
            {
                var screen = Send(phone, "screen", "menu nav_login");
                // The refused saved login leaves the login form filled with the saved password,
                // and signing in with it must show the refusal rather than crash.
                Assert.Contains("tvPassword edit \"secret\"", screen);
                screen = phone.Send("tap btnSignin");
                Assert.DoesNotContain("crash:", screen);
                Assert.StartsWith("activity: LoginActivity", screen);
                Assert.Contains("toast: Wrong user name or password.", screen);
            }
        }

        [Fact]
        public void Register_SignsIn()
        {
            // A name starting with r is made here and not registered beforehand, so the app's own
            // registration succeeds and signs in.
            var userName = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                var screen = Send(phone, "screen", "menu nav_login", "tap btnGoRegistration", "type loginEditText " + userName,
                    "type email " + userName + "@mail.test", "type passwordEditText pw", "type confirmationPassword pw", "tap button1");
                AssertSignedIn(screen, userName, userName + "@mail.test");
            }
        }

        [Fact]
        public void Register_Checks_EmptyFields_DifferentPasswords_ServerMessage()
        {
            var userName = NewUser();
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                // Each tap follows one more filled field: name, e-mail, password, then a
                // confirmation px that differs from pw. With matching passwords the server refuses
                // the name that NewUser already took, and the refusal shows in a dialog on the
                // registration screen.
                Assert.Contains("toast: Enter a user name.", Send(phone, "screen", "menu nav_login", "tap btnGoRegistration", "tap button1"));
                Assert.Contains("toast: Enter an e-mail address.", Send(phone, "type loginEditText " + userName, "tap button1"));
                Assert.Contains("toast: Enter a password.", Send(phone, "type email a@mail.test", "tap button1"));
                Assert.Contains("toast: Confirm the password.", Send(phone, "type passwordEditText pw", "tap button1"));
                Assert.Contains("toast: The passwords do not match.", Send(phone, "type confirmationPassword px", "tap button1"));
                var screen = Send(phone, "type confirmationPassword pw", "tap button1");
                Assert.StartsWith("activity: RegistrationActivity", screen);
                Assert.Contains("dialog: \"The name " + userName + " is already taken.\"", screen);
            }
        }

        [Fact]
        public void ExternalLogin_NewUserLinks_ThenKnownUserSignsIn()
        {
            var userName = "x" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                // No account is linked to this external sign-in yet, so the app opens the linking
                // screen with the name field holding VKontakte, which the test overwrites.
                var screen = Send(phone, "screen", "menu nav_login", "tap btnLoginVk");
                Assert.StartsWith("activity: LoginAssociateExternalActivity", screen);
                Assert.Contains("editTextUserName edit \"VKontakte\"", screen);
                screen = Send(phone, "type editTextUserName " + userName, "type editTextUserEmail " + userName + "@mail.test", "tap buttonAssociateExternal");
                AssertSignedIn(screen, userName, userName + "@mail.test");
            }
            // The saved provider signs in at the next start, through the web view.
            using (var phone = _phones.Start(data))
            {
                AssertSignedIn(phone.Send("screen"), userName, userName + "@mail.test");
            }
            // A new data directory holds nothing saved, so this sign-in rests on the link made
            // above: btnLoginVk leads straight to the signed-in main screen.
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                AssertSignedIn(Send(phone, "screen", "menu nav_login", "tap btnLoginVk"), userName, userName + "@mail.test");
            }
        }

        [Fact]
        public void LinkExternal_Checks_EmptyName_EmptyEmail()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                var screen = Send(phone, "screen", "menu nav_login", "tap btnLoginFacebook");
                Assert.StartsWith("activity: LoginAssociateExternalActivity", screen);
                // The first tap comes before any typing, with the e-mail field empty. Then the
                // name is typed as empty text and the e-mail filled in, so only the name is
                // missing.
                Assert.Contains("toast: Enter an e-mail address.", Send(phone, "tap buttonAssociateExternal"));
                Assert.Contains("toast: Enter a user name.", Send(phone, "type editTextUserName ", "type editTextUserEmail f@mail.test", "tap buttonAssociateExternal"));
            }
        }

        [Fact]
        public void Logout_RemovesCredentials_OpensLogin_NextStartSignedOut()
        {
            var userName = NewUser();
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                Send(phone, "screen", "menu nav_login", "type textView1 " + userName, "type tvPassword secret", "tap btnSignin");
                // Logging out goes to the login screen with an empty user name field, and the next
                // start from the same data directory shows Log in, not Log out.
                var screen = phone.Send("menu nav_logout");
                Assert.StartsWith("activity: LoginActivity", screen);
                Assert.Contains("textView1 edit \"\"", screen);
            }
            using (var phone = _phones.Start(data))
            {
                var screen = phone.Send("screen");
                Assert.StartsWith("activity: MainActivity \"Solver\"", screen);
                Assert.Contains("nav_login \"Log in\"", screen);
                Assert.DoesNotContain("nav_logout", screen);
            }
        }
    }
}
