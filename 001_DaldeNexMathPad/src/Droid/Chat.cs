/*
 * Keeps in-memory caches of the user's chats, per-chat info and per-chat messages, all filled from
 * Global.Api. LoadDataAsync refreshes chats and then chat info on a background thread.
 * GetChatMessages fetches a chat's messages on first request and afterwards reuses them while the
 * newest cached message matches the latest id in chat info. Failures are reported to Analytics and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
	static class Chat
	{
		private static readonly object _lock = new object ();
		private static readonly object _lockMessages = new object ();

		public static Dictionary<string, List<MessageDto>> ChatMessagesCache =
			new Dictionary<string, List<MessageDto>> ();

		public static List<ChatDto> UserChatsCache =
			new List<ChatDto> ();

		public static List<UserChatInfoDto> UserChatInfoCache =
			new List<UserChatInfoDto> ();

		public static Task LoadDataAsync ()
		{
			return Task.Run (() => {
				// Serializes loads; chat info is built from UserChatsCache, so LoadUserChats must
				// run first.
				lock (_lock) {
					LoadUserChats ();
					LoadUserChatInfos ();
				}
			});
		}

		private static void LoadUserChats () 
		{
			try {
				var chats = Global.Api.GetChats ().ToList ();

				UserChatsCache.Clear ();
				UserChatsCache.AddRange (chats);
			}
			catch (Exception ex) {
				Analytics.OnException ("Unable to load chats", ex);
				// Rethrowing faults the task from LoadDataAsync and skips the chat info step.
				throw;
			}
		}

		private static void LoadUserChatInfos () 
		{
			try {
				var chatInfoList = new List<UserChatInfoDto> ();

				foreach (var chat in UserChatsCache) {
					// One request per chat, asking only for the latest message, whose id
					// GetChatMessages later compares against the cache.
					var chatInfoItem = Global.Api.GetUserChatInfo (chat.ChatId, lastMessageCount: 1);
					chatInfoList.AddRange (chatInfoItem);
				}

				// The new list is assigned only once complete, so a reader copying
				// UserChatInfoCache gets the old list or the full new one.
				UserChatInfoCache = chatInfoList;
			}
			catch (Exception ex) {
				Analytics.OnException ("Unable to load chats info", ex);
				throw;
			}
		}

		public static List<MessageDto> GetChatMessages (string chatId) 
		{
			try {
				lock (_lockMessages) {
					var userChatInfo = UserChatInfoCache.ToList ();

					List<MessageDto> cachedMessages;
					if (!ChatMessagesCache.TryGetValue (chatId, out cachedMessages)) {
						var messages = Global.Api.GetChatMessages (chatId).ToList ();
						ChatMessagesCache [chatId] = messages;
						return messages;
					}

					var chatInfo = userChatInfo.FirstOrDefault (e => e.ChatId == chatId);
					// A chat info with no last message gives no id, as a missing chat info does.
					Guid? serverLastMessageId = chatInfo?.LastMessages.FirstOrDefault ()?.MessageId;

					var cachedLastMessage = cachedMessages.OrderByDescending (e => e.CreatedDateTime).FirstOrDefault ();

					// Refetches when the cache is empty, chat info gives no latest id, or the ids
					// differ; e.g. cached newest is A but chat info says B, so the server copy
					// replaces the cache.
					if (cachedLastMessage == null || (serverLastMessageId == null | cachedLastMessage.MessageId != serverLastMessageId)) {
						var messages = Global.Api.GetChatMessages(chatId).ToList();
						ChatMessagesCache [chatId] = messages;
						return messages;
					}
					else {
						return cachedMessages;
					}
				}
			}
			catch (Exception ex) {
				Analytics.OnException ("Unable to load messages", ex);
				throw;
			}
		}
	}
}
