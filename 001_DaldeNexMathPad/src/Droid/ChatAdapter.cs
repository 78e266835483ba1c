/*
 * Supplies one chat-bubble row per message to a list view. Each message's view is inflated once,
 * cached by message object and returned from the cache on later calls, so convertView is not
 * reused. A message whose CreatedBy equals the current user's name gets a sent bubble aligned
 * right. Any other message gets a received bubble aligned left. Bodies are rendered from HTML with
 * clickable links, and Add appends to the shared source list without notifying the list view.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using DaldeNex.ServiceContract;

using Java.Lang;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// The adapter for ChatActivity to display messages.
    /// </summary>
    public class ChatAdapter : BaseAdapter
    {
        private readonly Activity _activity;
        private readonly List<MessageDto> _itemsSource;
        private readonly LayoutInflater _inflater;

        /// <summary>
        /// Built rows keyed by message object; only GetView adds entries and nothing removes them,
        /// so each row lives as long as the adapter.
        /// </summary>
        private readonly Dictionary<MessageDto, View> _views = new Dictionary<MessageDto, View>();

        public ChatAdapter(Activity activity, List<MessageDto> itemsSource)
        {
            _activity = activity;
            _itemsSource = itemsSource;
            _inflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The position itself, boxed as a Java object, is returned as the item rather than the
            // message.
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _itemsSource[position];

            // A cached row is returned as first built, so later edits to that message object do
            // not show.
            if (_views.TryGetValue(item, out var view))
            {
                return view;
            }

            var holder = new ChatViewHolder();
            holder.ChatMessage = item;

            view = _inflater.Inflate(Resource.Layout.messagebuble, null);
            view.SetOnClickListener(null);

            holder.BubbleRootLayout = (LinearLayout)view.FindViewById(Resource.Id.bubbleRootLayout);
            holder.BubbleIcon = (ImageView)view.FindViewById(Resource.Id.bubbleIcon);
            holder.BubbleDynamicLayout = (LinearLayout)view.FindViewById(Resource.Id.bubbleDynamicLayout);
            holder.BubbleIntermediateLayout = (LinearLayout)view.FindViewById(Resource.Id.bubbleIntermediateLayout);

            view.Tag = holder;

            // Cached before it is filled in; the steps below keep modifying this same view object.
            _views[item] = view;

            // Now add interior based on incoming or outgoing message
            if (item.CreatedBy == Global.CurrentUser.Username)
            {
                holder.BubbleIcon.Visibility = ViewStates.Gone;

                // This message was sent by us, so let's create a basic chat bubble on the right

                holder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.sentbuble, null));
                holder.BubbleRootLayout.SetGravity(GravityFlags.Right);
            }
            else
            {


                // This message was sent from someone else, so let's create a basic chat bubble on the left
                holder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.receivedbuble, null));
                holder.BubbleRootLayout.SetGravity(GravityFlags.Left);
            }

            // Looked up only after the bubble layout has been added, so a messageBody view inside
            // that bubble can be found; a null result leaves the body empty.
            var bodyText = (TextView)view.FindViewById(Resource.Id.messageBody);
            if (bodyText != null)
            {
                // LinkMovementMethod lets taps on link spans reach their click handlers.
                bodyText.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                if (!string.IsNullOrEmpty(item.Body))
                {
                    SetTextViewHtml(bodyText, item.Body);
                }
            } 


            // The message at position 0 has no predecessor, so it counts as null here.
            var previousMessage = position > 0 ? _itemsSource[position - 1] : null;
            // This overrides the visibility set above: the icon shows only for another user's
            // message that is not first. For example, another user's messages at positions 0 and 3
            // give hidden and visible.
            if (previousMessage != null &&
                item.CreatedBy != Global.CurrentUser.Username)
            {

                // Show profile picture
                holder.BubbleIcon.Visibility = ViewStates.Visible;
            }
            else
            {
                // Hide profile picture
                holder.BubbleIcon.Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// On API level N (24) and later, legacy-mode parsing is used directly. On older versions,
        /// each URLSpan the parser produced is replaced by a MyClickableSpan over the same range
        /// and flags, and the text colour is forced to black.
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
                // The range 0 to Length covers the whole parsed text, so every link span is
                // collected.
                var urls = strBuilder.GetSpans(0, sequence.Length(), Class.FromType(typeof(URLSpan)));
                foreach (var span in urls)
                {
                    var start = strBuilder.GetSpanStart(span);
                    var end = strBuilder.GetSpanEnd(span);
                    var flags = strBuilder.GetSpanFlags(span);
                    var myClickable = new MyClickableSpan(null);
                    strBuilder.SetSpan(myClickable, start, end, flags);
                    // The replacement span is set before the old one is removed, because its
                    // start, end and flags are read from the old span.
                    strBuilder.RemoveSpan(span);
                }

                text.TextFormatted = strBuilder;
                text.SetTextColor(Color.Black);
            }
        }

        public override int Count => _itemsSource.Count;

        /// <summary>
        /// Nothing here notifies the list view, so a caller needs NotifyDataSetChanged for the new
        /// message to appear.
        /// </summary>
        public void Add(MessageDto message)
        {
            _itemsSource.Add(message);
        }
    }

    /// <summary>
    /// Stored on each row's Tag to keep the message and the bubble's inner views together with the
    /// row.
    /// </summary>
    class ChatViewHolder : Java.Lang.Object
    {
        public MessageDto ChatMessage { get; set; }
        public LinearLayout BubbleRootLayout { get; set; }
        public ImageView BubbleIcon { get; set; }
        public Android.Views.ViewGroup BubbleDynamicLayout { get; set; }
        public LinearLayout BubbleIntermediateLayout { get; set; }
    }
}
