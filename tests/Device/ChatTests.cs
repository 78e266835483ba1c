/*
 * Tests the chat screen of a newly signed-in user. One test sends a message and checks that it
 * shows exactly once, both right away and after the screen's next poll. The other empties the chat
 * on the server first, then opens the chat, leaves it and opens it again, expecting no rows and no
 * error both times.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace MathPad.Tests.Device
{
    [Collection("Device")]
    public class ChatTests
    {
        private readonly PhoneFixture _phones;

        public ChatTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Chat_ShowsMessagesAndTheSentOneOnce()
        {
            // Each test gets a fresh user, whose single chat holds only the welcome message, so
            // the chat first shows one row.
            var api = _phones.Server.SignedIn(out var userName);
            using (var phone = InboxTests.SignedIn(_phones, api, userName))
            {
                phone.Send("menu nav_inbox");
                Assert.Contains("activity: ChatActivity \"Chat\"\n  listViewChat list, 1 rows\n    messageBody \"Welcome, ", phone.Send("item listViewChats 0"));

                phone.Send("type EditText Hello there");
                var sent = phone.Send("tap buttonSubmit");
                Assert.Contains("list, 2 rows", sent);
                Assert.Contains("messageBody \"Hello there\"\n  EditText edit \"\"", sent);

                // The chat polls every 5 s of real time; after a poll the message still shows once.
                Thread.Sleep(5600);
                Assert.Contains("list, 2 rows", phone.Send("screen"));
            }
        }

        [Fact]
        public void Chat_WithNoMessages_OpensAgain()
        {
            var api = _phones.Server.SignedIn(out var userName);
            // The server's copy is cleared before the phone signs in, so the chat loads with no
            // messages at all.
            _phones.Server.Store.Chats.Single(c => c.Members.Any(u => u.UserName == userName)).Messages.Clear();
            using (var phone = InboxTests.SignedIn(_phones, api, userName))
            {
                phone.Send("menu nav_inbox");
                Assert.Contains("listViewChat list, 0 rows", phone.Send("item listViewChats 0"));
                phone.Send("back");
                var again = phone.Send("item listViewChats 0");
                Assert.Contains("listViewChat list, 0 rows", again);
                Assert.DoesNotContain("textViewError", again);
            }
        }
    }
}
