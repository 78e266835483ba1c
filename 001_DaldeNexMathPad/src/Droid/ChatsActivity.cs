/*
 * Lists the user's chats and refreshes them on three triggers: once at creation, on every tick of
 * a 5-second timer and on a swipe-to-refresh gesture. Each trigger calls LoadChatsAsync, which
 * reloads Chat's shared caches, copies them into _userChatInfos and _userChats under _lockObject,
 * and then updates the views on the UI thread. The first completed load creates the ChatsAdapter,
 * and later loads hand the new lists to its Update method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
    [Activity(Label = "MathStudio", NoHistory = false, Icon = "@drawable/icon")]
    class ChatsActivity : AppCompatActivity
    {
        ListView _listView;
        TextView _textViewError;
        TextView _textViewNoChat;
        readonly object _lockObject = new object();
        Timer _chatTimer;
        List<UserChatInfoDto> _userChatInfos;
        List<ChatDto> _userChats;
        SwipeRefreshLayout _refreshLayout;
        /// <summary>
        /// Read and cleared only on the UI thread, so exactly one ChatsAdapter is created.
        /// </summary>
        bool _firstLoad = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.chats_activity);

            var toolBar = (Android.Support.V7.Widget.Toolbar)FindViewById(Resource.Id.toolbar);
            SetSupportActionBar(toolBar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SetTitle(Resource.String.ChatsTitle);

            _listView = FindViewById<ListView>(Resource.Id.listViewChats);
            _textViewError = FindViewById<TextView>(Resource.Id.textViewError);
            _textViewNoChat = FindViewById<TextView>(Resource.Id.textViewNoChats);

            _refreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
            _refreshLayout.SetColorSchemeColors(ContextCompat.GetColor(this, Resource.Color.accent));
            _refreshLayout.Refresh += RefreshLayout_Refresh;

            _chatTimer = new System.Timers.Timer(5000);
            // The timer ticks on a thread-pool thread and does not wait for a previous load, so
            // loads can overlap; the lock keeps their cache copies from interleaving.
            _chatTimer.Elapsed += new ElapsedEventHandler(ChatTimer_Elapsed);

            LoadChatsAsync();
            _chatTimer.Start();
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

        void ChatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            LoadChatsAsync();
        }

        void RefreshLayout_Refresh(object sender, EventArgs e)
        {
            LoadChatsAsync();
        }

        /// <summary>
        /// Reloads Chat's caches; the list, the no-chats text or the error text shows the result.
        /// </summary>
        async void LoadChatsAsync()
        {
            await Chat.LoadDataAsync().ContinueWith(e =>
            {
                lock (_lockObject)
                {
                    // The caches are copied even after a failed load, so the list shows whatever
                    // Chat still holds alongside the error text.
                    var failed = e.IsFaulted || e.IsCanceled;
                    _userChatInfos = Chat.UserChatInfoCache.ToList();
                    _userChats = Chat.UserChatsCache.ToList();
                    RunOnUiThread(() =>
                    {
                        // Clears the spinner after every load, including timer loads the user did
                        // not start.
                        _refreshLayout.Refreshing = false;
                        _textViewError.Visibility = failed ? ViewStates.Visible : ViewStates.Gone;
                        // The no-chats text appears only after a successful load that returned no
                        // chat infos, so it never shows together with the error text.
                        _textViewNoChat.Visibility = !failed && !_userChatInfos.Any() ? ViewStates.Visible : ViewStates.Gone;
                        if (_firstLoad)
                        {
                            _listView.Adapter = new ChatsAdapter(this, _userChatInfos, _userChats);
                            _firstLoad = false;
                        }
                        else
                        {
                            ((ChatsAdapter)_listView.Adapter).Update(_userChatInfos, _userChats);
                        }
                    });
                }
            });
        }
    }
}
