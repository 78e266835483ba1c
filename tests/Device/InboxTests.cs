/*
 * Checks the inbox after sign-in. The menu item shows one unread chat, and the chats list shows
 * the welcome chat with its last message and an unread count of +1. A pull to refresh then picks
 * up a message added on the server. The sign-in steps here are also reused by the chat and push
 * tests.
 */
using System.Linq;
using DaldeNex.WebApi.Client;
using Xunit;

namespace MathPad.Tests.Device
{
    [Collection("Device")]
    public class InboxTests
    {
        private readonly PhoneFixture _phones;

        public InboxTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        /// <summary>
        /// A phone on which a newly registered user (with the service's welcome chat) logged in.
        /// </summary>
        internal static global::Device.Phone SignedIn(PhoneFixture phones, EduApi api, string userName, string baseUrl = null)
        {
            // A null baseUrl makes the phone talk to the fixture's shared server.
            var phone = phones.Start(phones.NewDataDirectory(), baseUrl);
            phone.Send("screen");
            phone.Send("menu nav_login");
            phone.Send("type textView1 " + userName);
            phone.Send("type tvPassword secret");
            Assert.Contains("menuHeaderUserName \"" + userName + "\"", phone.Send("tap btnSignin"));
            return phone;
        }

        [Fact]
        public void Inbox_ShowsUnreadCountAndTheRefreshedChats()
        {
            var api = _phones.Server.SignedIn(out var userName);
            using (var phone = SignedIn(_phones, api, userName))
            {
                Assert.Contains(" nav_inbox \"Inbox (1)\" ", phone.Screen);

                var chats = phone.Send("menu nav_inbox");
                Assert.StartsWith("activity: ChatsActivity \"Chats\"\n  listViewChats list, 1 rows\n    textView \"Questions and ideas\"\n"
                    + "    tvMessasgeInfo \"Welcome, " + userName + "! Write to us here if you have a question or an idea.\"\n    tvCountOfChats \"+1\"\n", chats);

                api.AddMessage(api.GetChats().Single().ChatId, "A <b>new</b> message");
                // The message is added through the API after the list was shown, so only the swipe
                // can bring it in; it shows with its HTML tags stripped.
                Assert.Contains("    tvMessasgeInfo \"A new message\"\n", phone.Send("swipe SwipeRefreshLayout"));
            }
        }
    }
}
