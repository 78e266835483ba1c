/*
 * Lists the user's chats as rows. Each row pairs a chat info entry with the chat that has the same
 * ChatId, then shows the chat header, the first of its last messages as HTML and an unread count
 * such as "+3". Rows are built once per chat info object and cached. Update swaps in new lists,
 * drops cached rows for objects no longer listed and asks the list view to redraw. Tapping a row
 * starts ChatActivity with that chat's id, and GetItemView hands out a cached row directly.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using DaldeNex.ServiceContract;
using Java.Lang;
using Object = Java.Lang.Object;

namespace DaldeNex.MathPad.Droid
{
    using System;

    using Android.App;
    using Android.Content;

    /// <summary>
    /// The adapter to display the user's chats.
    /// </summary>
    public class ChatsAdapter : BaseAdapter<UserChatInfoDto>
    {
        private readonly List<UserChatInfoDto> _items;
        private readonly List<ChatDto> _userChats;
        private readonly Activity _context;

        /// <summary>
        /// Rows are cached per chat info object; Update replaces the items and drops the rows of
        /// objects no longer listed, so a row only rebuilds for an object not seen before.
        /// </summary>
        private readonly Dictionary<UserChatInfoDto, View> _views = new Dictionary<UserChatInfoDto, View>();

        public ChatsAdapter(Activity context, IEnumerable<UserChatInfoDto> items, IEnumerable<ChatDto> chats)
        {
            _context = context;
            // ToList copies the inputs, so Update can clear and refill these lists without
            // touching the caller's collections.
            _items = items.ToList();
            _userChats = chats.ToList();
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count => _items.Count;

        public override UserChatInfoDto this[int position] => _items[position];

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var userChatInfo = _items[position];
            // A cached row keeps the header, last message and unread count it was built with.
            if (_views.TryGetValue(userChatInfo, out var view))
            {
                return view;
            }

            view = _context.LayoutInflater.Inflate(Resource.Layout.ChatUsersRowLayout, null);

            var headerTextView = view.FindViewById<TextView>(Resource.Id.textView);
            // When no chat has this ChatId, the header keeps whatever text the layout inflated
            // with.
            var chat = _userChats.FirstOrDefault(e => e.ChatId == userChatInfo.ChatId);
            if (chat != null)
            {
                // The PersonalChat string is written into the ChatDto itself, so the shared chat
                // object keeps this header until Update replaces the list.
                if (string.IsNullOrEmpty(chat.Header) && chat.PrivacyLevel == ChatPrivacyLevelsDto.Private)
                {
                    chat.Header = _context.GetString(Resource.String.PersonalChat);
                }

                headerTextView.Text = chat.Header;
            }

            // GetDimension returns pixels, and TextSize takes scaled pixels, so the value is
            // divided by density; for example, 36 px at density 2.0 gives 18.
            var headerSize = _context.Resources.GetDimension(Resource.Dimension.AnswerTextSize) / _context.Resources.DisplayMetrics.Density;
            headerTextView.TextSize = headerSize;

            var messageInfo = view.FindViewById<TextView>(Resource.Id.tvMessasgeInfo);
            // Only the first entry of LastMessages is shown; a null or empty list, or an empty
            // first body, leaves the message text as inflated.
            if (userChatInfo.LastMessages != null && userChatInfo.LastMessages.Any() && !string.IsNullOrEmpty(userChatInfo.LastMessages.First().Body))
            {
                SetTextViewHtml(messageInfo, userChatInfo.LastMessages.First().Body);
            }

            // A count of zero or less leaves the counter text as inflated; a count of 3 shows
            // "+3".
            if (userChatInfo.UnreadCount > 0)
            {
                var numberOfUnreadMessage = view.FindViewById<TextView>(Resource.Id.tvCountOfChats);
                numberOfUnreadMessage.Text = "+" + userChatInfo.UnreadCount.ToString();
            }

            _views[userChatInfo] = view;

            // The handler is attached once per built row, because cached rows return early, and it
            // captures this row's userChatInfo.
            view.Click += (sender, e) => 
            {
                try
                {
                    var chatIntent = new Intent(_context, typeof(ChatActivity));
                    chatIntent.PutExtra("ChatId", userChatInfo.ChatId);
                    _context.StartActivity(chatIntent);
                }
                catch (Exception ex)
                {
                    Analytics.OnException("Unable to set result for Examples activity.", ex);
                    // The exception is rethrown after reporting, so the failure still surfaces to
                    // the caller.
                    throw;
                }
            };
       
            return view;
        }

        /// <summary>
        /// Uses the same HTML rendering as ChatAdapter: legacy-mode parsing on N and later, and on
        /// older versions link spans swapped for MyClickableSpan with black text.
        /// </summary>
        protected void SetTextViewHtml(TextView text, string xml)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                text.TextFormatted = Html.FromHtml(xml, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                var sequence = Html.FromHtml(xml);
                var strBuilder = new SpannableStringBuilder(sequence);
                var urls = strBuilder.GetSpans(0, sequence.Length(), Class.FromType(typeof(URLSpan)));
                foreach (var span in urls)
                {
                    var start = strBuilder.GetSpanStart(span);
                    var end = strBuilder.GetSpanEnd(span);
                    var flags = strBuilder.GetSpanFlags(span);
                    var myClickable = new MyClickableSpan(null);
                    strBuilder.SetSpan(myClickable, start, end, flags);
                    strBuilder.RemoveSpan(span);
                }

                text.TextFormatted = strBuilder;
                text.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// Returns null for an object whose row was never built or was dropped by Update.
        /// </summary>
        public View GetItemView(UserChatInfoDto chat)
        {
            if (_views.TryGetValue(chat, out var view))
            {
                return view;
            }
            return null;
        }

        public void Update(List<UserChatInfoDto> userChatInfos, List<ChatDto> userChats)
        {
            // ToList takes a snapshot of the keys first, because removing from the dictionary
            // while enumerating its Keys would throw.
            foreach (var gone in _views.Keys.Except(userChatInfos).ToList())
            {
                _views.Remove(gone);
            }
            _items.Clear();
            _items.AddRange(userChatInfos);
            _userChats.Clear();
            _userChats.AddRange(userChats);
            // After the redraw, GetView rebuilds rows only for objects that were not already
            // cached.
            NotifyDataSetChanged();
        }
    }
}
