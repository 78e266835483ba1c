/*
 * Shows one chat, whose id comes from the ChatId intent extra, and keeps it current.
 * DisplayChatAsync loads every message on a worker task and fills the list. A 5-second
 * System.Timers.Timer then calls LoadUnreadMessagesAsync, which appends only messages newer than
 * _lastMessage. Sending a message posts the text, reloads Chat's caches and runs the same unread
 * load. These paths share _lastMessage, which is only read and changed inside RunOnUiThread
 * callbacks, while _lockObject serializes the load continuations.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
    [Activity(Label = "MathStudio", NoHistory = false, Icon = "@drawable/icon")]
    public class ChatActivity : AppCompatActivity
    {
        string _chatId;
        ListView _listView;
        TextView _textViewError;
        EditText _textEditor;
        ChatAdapter _chatAdapter;
        Timer _chatTimer;
        readonly object _lockObject = new object();
        /// <summary>
        /// Newest message shown so far, by CreatedDateTime; it is null before the first load or
        /// when the chat is empty.
        /// </summary>
        MessageDto _lastMessage;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.chat_activity);

            var toolBar = (Android.Support.V7.Widget.Toolbar)FindViewById(Resource.Id.toolbar);
            SetSupportActionBar(toolBar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SetTitle(Resource.String.ChatTitle);

            _listView = FindViewById<ListView>(Resource.Id.listViewChat);
            _textViewError = FindViewById<TextView>(Resource.Id.textViewError);
            var submitButton = FindViewById<FloatingActionButton>(Resource.Id.buttonSubmit);
            submitButton.Click += SubmitButton_Click;
            _textEditor = FindViewById<EditText>(Resource.Id.EditText);

            _chatId = Intent.GetStringExtra("ChatId");
            _chatTimer = new System.Timers.Timer(5000);

            // The call is not awaited, so OnCreate finishes at once while the load continues in
            // the background.
            DisplayChatAsync();
            // start the timer for ongoing updates
            _chatTimer.Enabled = true;
            // Elapsed is raised on a thread-pool thread, so ChatTimer_Elapsed does not run on the
            // UI thread.
            _chatTimer.Elapsed += new ElapsedEventHandler(ChatTimer_Elapsed);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        async void SubmitButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (_textEditor == null)
                {
                    throw new Exception(GetString(Resource.String.Error_CouldNotSendMessage));
                }

                // An empty editor sends nothing and shows no error, while a null editor is
                // reported through the catch as a failed send.
                if (string.IsNullOrEmpty(_textEditor.Text))
                {
                    return;
                }

                // The blocking server call runs on a worker thread, off the UI thread.
                var body = _textEditor.Text;
                await Task.Run(() => Global.Api.AddMessage(_chatId, body));

                // The reloaded chat infos name the sent message as the newest, so the load
                // fetches it with the server's id and time and appends it once.
                Chat.LoadDataAsync().ContinueWith(t => LoadUnreadMessagesAsync());
                // The editor is cleared right after the server call succeeds, without waiting for
                // the reload; when AddMessage throws, this line is skipped and the typed text
                // stays.
                _textEditor.Text = null;
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to send message", ex);
                MessageBox.ShowToastError(this, GetString(Resource.String.Error_CouldNotSendMessage));
            }
        }

        public async void DisplayChatAsync()
        {
            await Task.Factory.StartNew(() =>
            {
                RunOnUiThread(() =>
                {
                    _textViewError.SetText(Resource.String.Loading_Text);
                    _textViewError.Visibility = ViewStates.Visible;
                });

                // The loading text is posted to the UI thread before this blocking fetch starts.
                return Chat.GetChatMessages(_chatId);
            }).ContinueWith((e) =>
            {
                // On failure, the error text and an empty list are shown, and the return skips the
                // timer Start at the end.
                if (e.IsFaulted || e.IsCanceled)
                {
                    RunOnUiThread(() =>
                    {
                        _textViewError.Visibility = ViewStates.Visible;
                        _textViewError.SetText(Resource.String.Error_CouldNotSendMessage);
                        _listView.Adapter = new ChatAdapter(this, new System.Collections.Generic.List<MessageDto>());
                    });
                    return;
                }

                RunOnUiThread(() =>
                {
                    _textViewError.Visibility = ViewStates.Gone;
                    var messages = e.Result;
                    // Records the newest message, so later polls append only messages created
                    // after it.
                    _lastMessage = messages.OrderByDescending(m => m.CreatedDateTime).FirstOrDefault();
                    _listView.Adapter = new ChatAdapter(this, e.Result.ToList());
                });

                _chatTimer.Start();
            });
        }

        protected override void OnDestroy()
        {
            // The poll ends with the screen; a load still running restarts it once, and its next
            // tick sees IsFinishing.
            _chatTimer.Stop();
            base.OnDestroy();
        }

        async void ChatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped so a new tick cannot start while this load is still running;
            // once the chat is closed it stays stopped.
            _chatTimer.Stop();
            if (IsFinishing)
            {
                return;
            }
            await LoadUnreadMessagesAsync();
            _chatTimer.Start();
        }

        public async Task LoadUnreadMessagesAsync()
        {
            await Task.Factory.StartNew(() =>
            {
                return Chat.GetChatMessages(_chatId);
            }).ContinueWith((e) =>
            {
                lock (_lockObject)
                {
                    if (e.IsFaulted)
                    {
                        Analytics.OnException("Unable to load messages", e.Exception);
                        return;
                    }

                    var messages = e.Result.ToList();

                    if ((e.IsCanceled) || (!messages.Any()))
                    {
                        return;
                    }

                    RunOnUiThread(() =>
                    {
                        // With no ChatAdapter yet, the whole result becomes the list instead of
                        // being merged.
                        if (!((_listView.Adapter) is ChatAdapter adapter))
                        {
                            _listView.Adapter = new ChatAdapter(this, messages);
                            return;
                        }

                        // Keeps only messages strictly newer than _lastMessage, oldest first, and
                        // moves _lastMessage forward as each one is appended. If _lastMessage has
                        // time T, messages at T or earlier are dropped and later ones are added in
                        // order, leaving _lastMessage on the newest; a null _lastMessage lets all
                        // of them through.
                        var newMessages = messages.Where(m => _lastMessage == null || m.CreatedDateTime > _lastMessage.CreatedDateTime).OrderBy(m => m.CreatedDateTime).ToList();
                        foreach (var newMessage in newMessages)
                        {
                            adapter.Add(newMessage);
                            _lastMessage = newMessage;
                        }
                        adapter.NotifyDataSetChanged();
                    });
                }
            });
        }
    }
}
