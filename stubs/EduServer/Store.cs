// Stand-in for the app's backend: its data, kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNex.ServiceContract;
using Mathematics.Knowledges;

namespace EduServer
{
    /// <summary>
    /// Holds users, sign-in tokens, problems, feedback and chats in memory only, guarded by one
    /// shared Lock that callers take themselves, as the tests do before changing a user. AddMessage
    /// stamps each message at least one tick after the last and marks it read by members named as
    /// its author. CountSolved keeps all-time and per-UTC-day counts by problem type and clears the
    /// daily ones when the date changes.
    /// </summary>
    class User
    {
        public string UserName;
        public string Email;
        public string Culture;
        public string Password;
        /// <summary>
        /// Set for a user made by the external sign-in stand-in; such a user is registered once registerexternal ran.
        /// </summary>
        public string Provider;
        public bool HasRegistered;
        public byte[] Avatar;
        public MathProblemTypeConfigDto LastUsedType;
        public Dictionary<string, int> Solved = new Dictionary<string, int>();
        public Dictionary<string, int> SolvedToday = new Dictionary<string, int>();
        public DateTime Today;
    }

    class StoredProblem
    {
        public string ProblemId;
        public string Type;
        public DifficultyLevelsDto Level;
        public string MathMl;
        public User User;
        public bool Solved;
    }

    class StoredChat
    {
        public ChatDto Chat;
        public List<User> Members = new List<User>();
        public List<StoredMessage> Messages = new List<StoredMessage>();
    }

    class StoredMessage
    {
        public MessageDto Message;
        public HashSet<User> ReadBy = new HashSet<User>();
    }

    class Store
    {
        public const string ServiceName = "MathPad";

        public readonly object Lock = new object();
        public readonly List<User> Users = new List<User>();
        public readonly Dictionary<string, User> Tokens = new Dictionary<string, User>();
        public readonly Dictionary<string, StoredProblem> Problems = new Dictionary<string, StoredProblem>();
        public readonly Dictionary<string, string> SolveRequests = new Dictionary<string, string>();
        public readonly List<FeedbackDto> Feedbacks = new List<FeedbackDto>();
        public readonly List<StoredChat> Chats = new List<StoredChat>();

        public User FindUser(string userName)
        {
            return Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        public string IssueToken(User user)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = user;
            return token;
        }

        /// <summary>
        /// A new user gets a chat with one message from the service.
        /// </summary>
        public void AddWelcomeChat(User user)
        {
            var chat = new StoredChat
            {
                Chat = new ChatDto
                {
                    ChatId = Guid.NewGuid().ToString("N"),
                    CreatedDateTime = DateTime.UtcNow,
                    CreatedBy = ServiceName,
                    PrivacyLevel = ChatPrivacyLevelsDto.Private,
                    Header = "Questions and ideas"
                }
            };
            chat.Members.Add(user);
            AddMessage(chat, ServiceName, "Welcome, " + user.UserName + "! Write to us here if you have a question or an idea.");
            Chats.Add(chat);
        }

        public StoredMessage AddMessage(StoredChat chat, string author, string body)
        {
            DateTime now = DateTime.UtcNow;
            // Each message is strictly newer than the one before, as the app's polling compares times.
            if (chat.Messages.Count > 0 && now <= chat.Messages.Last().Message.CreatedDateTime)
            {
                now = chat.Messages.Last().Message.CreatedDateTime.AddTicks(1);
            }
            var message = new StoredMessage
            {
                Message = new MessageDto { MessageId = Guid.NewGuid(), Body = body, CreatedDateTime = now, CreatedBy = author }
            };
            message.ReadBy.UnionWith(chat.Members.Where(m => m.UserName == author));
            chat.Messages.Add(message);
            return message;
        }

        public void CountSolved(User user, string type)
        {
            if (user.Today != DateTime.UtcNow.Date)
            {
                user.Today = DateTime.UtcNow.Date;
                user.SolvedToday.Clear();
            }
            user.Solved[type] = user.Solved.GetValueOrDefault(type) + 1;
            user.SolvedToday[type] = user.SolvedToday.GetValueOrDefault(type) + 1;
        }
    }
}
