/*
 * Turns a list of ChatMessage objects into chat rows for an Android ListView. Each row view is
 * built once and cached per message object, so later GetView calls return that same view whatever
 * convertView holds. GetView inflates a shared bubble shell and picks an inner layout by message
 * type, or by IsMine for ordinary messages. It then fills in HTML message text, a read-only math
 * editor, alternative solver results, and an alignment and icon state that depend on the previous
 * message. Add, Remove and RemoveAll edit the list the caller passed in, and the removal methods
 * also drop cached views and destroy any ad inside them. Plot rows get an OxyPlot model whose
 * function series follows the x-axis range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DaldeNex.ServiceContract;
using Java.Lang;
using Mathematics.MathEditor.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Math = System.Math;

namespace DaldeNex.MathPad.Droid
{
    public class MathChatAdapter : BaseAdapter
    {
        /// <summary>
        /// Serves as the context for inflating layouts, reading resources and creating math editors
        /// and text views.
        /// </summary>
        private readonly Activity _activity;
        /// <summary>
        /// Held by reference, so the caller and this adapter share one list, and GetView positions
        /// index straight into it.
        /// </summary>
        private readonly List<ChatMessage> _itemsSource;
        /// <summary>
        /// Keyed by the ChatMessage object. Once a message has a view here, GetView returns that
        /// view unchanged, so later edits to the message's fields do not rebuild it.
        /// </summary>
        private readonly Dictionary<ChatMessage, View> _views = new Dictionary<ChatMessage, View>();
        /// <summary>
        /// Used to size plots, scroll to a freshly loaded ad and forward item clicks from math
        /// editors.
        /// </summary>
        private readonly ListView _listView;
        private readonly LayoutInflater _inflater;
        /// <summary>
        /// Set each time a Busy message's view is first built, so it points at the most recently
        /// built one.
        /// </summary>
        private TextView _busyMessageTextView;

        /// <summary>
        /// Read only list of chat messages as enumerable
        /// </summary>
        public IEnumerable<ChatMessage> Messages => this._itemsSource;

        public MathChatAdapter(Activity activity, List<ChatMessage> itemsSource, ListView listView)
        {
            _activity = activity;
            _itemsSource = itemsSource;
            _listView = listView;
            _inflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
        }

        /// <summary>
        /// Returns the position itself rather than the message, and GetItemId does the same. Ids
        /// are therefore positions and shift when earlier messages are removed.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Ignores convertView and uses the per-message cache instead. A view is built only the
        /// first time a message is shown, and all type-dependent setup below runs once per message.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            //get the main object to present for this chat message
            var chatMessage = _itemsSource[position];

            //try to get an already created view from the collection by object
            
            if (_views.TryGetValue(chatMessage, out var chatbubbleView))
            {
                //cool, just hand that back it's already bound to this chat message
                return chatbubbleView;
            }

            //None existed, so we need to bind one
            var viewHolder = new ViewHolder();
            viewHolder.ChatMessage = chatMessage;

            // Inflated without a parent, and this row is the object that gets cached and returned.
            chatbubbleView = _inflater.Inflate(Resource.Layout.chat_bubble, null);

            //we don't want the row itself to respond to a clickevent!
            chatbubbleView.SetOnClickListener(null);

            //find the main chat bubble layout to apply side margins
            viewHolder.BubbleRootLayout = (LinearLayout)chatbubbleView.FindViewById(Resource.Id.chatbubble_root);

            //find the icon to load and display
            viewHolder.BubbleIcon = (ImageView)chatbubbleView.FindViewById(Resource.Id.chatbubbleIcon);

            //find the placeholder that contains the dynamic layout
            viewHolder.BubbleDynamicLayout = (LinearLayout)chatbubbleView.FindViewById(Resource.Id.chatbubble_dynamic_layout);

            // The wrap layout whose margins the Ad branch clears.
            viewHolder.BubbleIntermediateLayout = (LinearLayout)chatbubbleView.FindViewById(Resource.Id.chatbubble_wraplayout);


            //save off the hanlder so we can load it up with some awesome data!
            chatbubbleView.Tag = viewHolder;

            //save this off to the dictionary so we don't create it again!
            _views[chatMessage] = chatbubbleView;


            // Exactly one branch runs. A Plot message without PlotData falls through to the IsMine
            // check, and types with no branch of their own, such as Busy, get the mine or bot
            // layout.
            if (chatMessage.MessageType == ChatMessageTypes.Error)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_error_message, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.CriticalError)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_message_critical_error, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Warning)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_message_warning, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Success)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_success_message, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Help)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_help_small_message, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Pity)
            {
                var bubbleView = _inflater.Inflate(Resource.Layout.chat_pity, null);
                viewHolder.BubbleDynamicLayout.AddView(bubbleView);
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Positive)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_affirmation, null));
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Solution)
            {
                var bubbleView = _inflater.Inflate(Resource.Layout.chat_solution_message, null);
                viewHolder.BubbleDynamicLayout.AddView(bubbleView);
                // The results line stays in its layout's default state unless BottomMessage has
                // text.
                if (!string.IsNullOrEmpty(chatMessage.BottomMessage))
                {
                    var txtBottom = (TextView) bubbleView.FindViewById(Resource.Id.tvMessageResults);
                    txtBottom.Visibility = ViewStates.Visible;
                    txtBottom.Text = chatMessage.BottomMessage;
                }

                // The same ActionHandler is also wired to the message text near the end of
                // GetView, so both controls run it.
                if (chatMessage.ActionHandler != null)
                {
                    var btnSimilar = bubbleView.FindViewById(Resource.Id.btnActionMoreExamples);
                    btnSimilar.Visibility = ViewStates.Visible;
                    btnSimilar.Click += (sender, e) => { chatMessage.ActionHandler(); };
                }

                // Looked up across the whole row, not only the solution layout. If the row has no
                // rate button, no rate handler is attached.
                var btnRate = chatbubbleView.FindViewById(Resource.Id.btnActionRate);

                if (btnRate != null)
                {
                    if (chatMessage.RateActionHandler != null)
                    {
                        btnRate.Click += (sender, e) => { chatMessage.RateActionHandler(); };
                    }
                }
                // Called without a null check each time a Solution view is first built, which the
                // cache limits to once per message object. Solution messages therefore need this
                // handler set.
                chatMessage.RateAppActionHandler();
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Info)
            {
                viewHolder.BubbleDynamicLayout.AddView(_inflater.Inflate(Resource.Layout.chat_info_message, null));
            } else if (chatMessage.MessageType == ChatMessageTypes.Ad)
            {
                
                // Material design: Chat bubbles indicate speakers,
                // meaning all chat bubbles from the same side should look alike
                // ads cannot be assigned to one speaker, therefore they
                // SHOULD NOT LOOK LIKE bubbles
                // https://material.io/design/communication/chat.html
                var mParams =(LinearLayout.LayoutParams) viewHolder.BubbleIntermediateLayout.LayoutParameters;
                // Edits the existing layout parameters object in place, clearing the bubble's side
                // margins for ads.
                mParams.SetMargins(0,0,0,0);

                var adContainer = _inflater.Inflate(Resource.Layout.chat_ad_message, null);
                viewHolder.BubbleDynamicLayout.AddView(adContainer);
                var mAdView = adContainer.FindViewById<AdView>(Resource.Id.adView);
                // Stays hidden until an ad loads. The listener then shows it and scrolls the list
                // to the message.
                mAdView.Visibility = ViewStates.Gone;
                mAdView.AdListener = new AdMobListener(() =>
                {
                    mAdView.Visibility = ViewStates.Visible;
                    // Looked up when the ad loads rather than when the view is built, because
                    // earlier messages may have been removed in between.
                    _listView.SetSelection(_itemsSource.IndexOf(chatMessage));
                });
                var adRequest = new AdRequest.Builder().Build();
                mAdView.LoadAd(adRequest);
            }
            else if (chatMessage.MessageType == ChatMessageTypes.Plot && chatMessage.PlotData != null)
            {
                // Plot messages have no backgroud and no layout wrapper
                // however, they come with maximum width.
                var plotContainer = _inflater.Inflate(Resource.Layout.chat_plot_view, null);

                PlotView plotView = plotContainer.FindViewById<PlotView>(Resource.Id.plotView);
                // The model is built from this message's PlotData, so each plot row has its own
                // axes and series.
                plotView.Model = CreateDemoPlotModel(chatMessage.PlotData);

                // The height is two thirds of the list width in integer math. For example, 1000 px
                // gives 666 px, and an unmeasured list (width 0) gives a height of 0.
                var height = _listView.MeasuredWidth * 2 / 3;
                plotContainer.LayoutParameters =
                    new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
                viewHolder.BubbleDynamicLayout.AddView(plotContainer);
            }
            else if (chatMessage.IsMine == true)
            {
                var bubbleView = _inflater.Inflate(Resource.Layout.chat_bubble_mine, null);
                viewHolder.BubbleDynamicLayout.AddView(bubbleView);
            }
            else
            {
                var bubbleView = _inflater.Inflate(Resource.Layout.chat_bot_message, null);
                viewHolder.BubbleDynamicLayout.AddView(bubbleView);
            }


            //find the text view in the layout, and
            //assign all the values on the ChatMessage object to the controls
            TextView messageText;
            // Searched across the whole row. Layouts without a messageText view, such as some
            // type-specific ones, return null, and the text setup below is then skipped.
            messageText =(TextView) chatbubbleView.FindViewById(Resource.Id.messageText);

            if (messageText != null)
            {
                // Lets link spans in the HTML text react to taps.
                messageText.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                if (chatMessage.MessageType == ChatMessageTypes.Busy)
                {
                    // Only the view of a Busy message is kept, so UpdateBusyMessage can replace
                    // its text later.
                    _busyMessageTextView = messageText;
                }
                if (!string.IsNullOrEmpty(chatMessage.Message))
                {
                    SetTextViewHtml(messageText, chatMessage.Message);
                }
                else
                {
                    // An empty or null message hides the text view entirely, so it takes no space
                    // in the bubble.
                    messageText.Visibility = ViewStates.Gone;
                }
            }
            

            if (chatMessage.MathTree != null)
            {
                // The editor is created read-only so the chat shows the expression without
                // allowing edits.
                var mathEditor = new MathEditorLayout(_activity, true);
                mathEditor.MathEditorView.IsReadOnly = true;
                if (chatMessage.IsMine == false)
                {
                    // Only bot messages get the tree builder listener; the user's own expressions
                    // do not.
                    mathEditor.MathEditorView.MathTreeBuilderListener = new MathTreeBuilderListener(mathEditor, _inflater,_activity);
                }

                // The dimension resource comes back in pixels and is divided by the screen
                // density. For example, 36 px at density 3 gives 12.
                var textSize = _activity.Resources.GetDimension(Resource.Dimension.bot_answer_font_size) /
                    _activity.Resources.DisplayMetrics.Density;
                mathEditor.MathEditorView.TextSize = textSize;
                mathEditor.MathEditorView.MathTree = chatMessage.MathTree;

                // The chosen inner layout must contain layoutMathMessage, because the result is
                // used without a null check.
                var mathlayout = (LinearLayout)chatbubbleView.FindViewById(Resource.Id.layoutMathMessage);
                mathlayout.Visibility = ViewStates.Visible;
                mathlayout.AddView(mathEditor);

                if (chatMessage.IsMine)
                {
                    // it's item click, not only view. set on view pressed and on whole item
                    // let expression view performed item click as well
                    mathEditor.Click += (sender, args) =>
                    {
                        // The message's current index, as earlier items may have been removed since.
                        var currentPosition = _itemsSource.IndexOf(chatMessage);
                        _listView.PerformItemClick(chatbubbleView, currentPosition, GetItemId(currentPosition));
                    };
                }
            }

          

            // Runs only when both the solver result and its alternatives list are present. An
            // empty alternatives list still makes the container visible but adds nothing.
            if (chatMessage.SolverResult != null && chatMessage.SolverResult.AlternativeResults != null)
            {
                var mathlayout = (LinearLayout)chatbubbleView.FindViewById(Resource.Id.layoutSecondaryMessages);
                mathlayout.Visibility = ViewStates.Visible;

                var textSize = _activity.Resources.GetDimension(Resource.Dimension.bot_answer_font_size) /
                    _activity.Resources.DisplayMetrics.Density;
                // Each alternative adds a title and then a read-only math editor parsed from its
                // MathML, in list order, so titles and formulas alternate.
                foreach (var alternativeResult in chatMessage.SolverResult.AlternativeResults)
                {
                    var altertativeSolverTitle = new TextView(_activity);
                    altertativeSolverTitle.TextSize = textSize;
                    altertativeSolverTitle.Text = alternativeResult.Name;

                    var paramsTitle = new  LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                        ViewGroup.LayoutParams.WrapContent);
                    // A 5 dp bottom margin, converted to whole pixels, separates each title from
                    // its formula.
                    paramsTitle.SetMargins(0,0, 0, Convert.ToInt32(PxDpConverter.ConvertDpToPixel(5)));
                    altertativeSolverTitle.LayoutParameters = paramsTitle;
                    mathlayout.AddView(altertativeSolverTitle, paramsTitle);

                    var mathEditor = new MathEditorLayout(_activity, true);
                    mathEditor.MathEditorView.IsReadOnly = true;
                 
                    mathEditor.MathEditorView.TextSize = textSize;
                    mathEditor.MathEditorView.MathTree =
                        MathTree.ParseMathMl(alternativeResult.MathMl);

                    var paramMath = new  LinearLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent,
                        ViewGroup.LayoutParams.WrapContent);
                    mathEditor.LayoutParameters = paramMath;
                    mathlayout.AddView(mathEditor, paramMath);
                }
            }

            

            // Info and Ad rows are centred, the user's rows are right-aligned without an icon, and
            // all others are left-aligned.
            if (chatMessage.MessageType == ChatMessageTypes.Info || chatMessage.MessageType == ChatMessageTypes.Ad)
            {
                viewHolder.BubbleRootLayout.SetGravity(GravityFlags.CenterHorizontal);
            }
            else if (chatMessage.IsMine == true)
            {
                viewHolder.BubbleRootLayout.SetGravity(GravityFlags.Right);
                viewHolder.BubbleIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.BubbleRootLayout.SetGravity(GravityFlags.Left);
                // The message before this one decides whether this bot bubble shows the avatar.
                // The check happens once, when the view is first cached.
                var prevItem = position > 0 ? _itemsSource[position - 1] : null;
                // If the previous message is also not the user's and is not Info, the icon is
                // hidden but keeps its space, so consecutive bot bubbles stay aligned and show a
                // single avatar. An Ad before this message counts as a bot message here.
                if (prevItem != null
                    && !prevItem.IsMine
                    && prevItem.MessageType != ChatMessageTypes.Info
                    )
                {
                    // it is correct but if animation is used, it GONE/VISIBLE replaces (doesn't animate) the other bubble
                    // we have to keep it so, but only hide, without animation
                    viewHolder.BubbleIcon.Visibility = ViewStates.Invisible;
                }
                else
                {
                    viewHolder.BubbleIcon.Visibility = ViewStates.Visible;
                }
            }
            if (chatMessage.ActionHandler != null)
            {
                // Tapping the message text runs the same handler as the More examples button.
                messageText.Click += (sender, e) => { chatMessage.ActionHandler(); };
            }
            return chatbubbleView;
        }

        /// <summary>
        /// Reflects the shared list, so changes the caller makes directly are counted too.
        /// </summary>
        public override int Count => _itemsSource.Count();


        //utility methods for adding and removing messages from the stream
        public void Add(ChatMessage message)
        {
            // Only appends to the shared list. The view for the new message is built the next time
            // GetView asks for its position.
            _itemsSource.Add(message);
        }

        public bool Remove(ChatMessage message)
        {
            // The cached view is discarded together with the message, so re-adding that same
            // message object builds a new view; an ad in it is destroyed.
            if (_views.TryGetValue(message, out var view))
            {
                view.FindViewById<AdView>(Resource.Id.adView)?.Destroy();
            }
            _views.Remove(message);
            // Returns true only if the message was in the list. The cache entry is dropped either
            // way.
            return _itemsSource.Remove(message);
        }

        public void RemoveAll()
        {
            // Every cached row is searched for an ad view, which is destroyed before both the
            // cache and the list are emptied.
            foreach (var view in _views.Values)
            {
                view.FindViewById<AdView>(Resource.Id.adView)?.Destroy();
            }
            _views.Clear();
            _itemsSource.Clear();
        }

        public void UpdateBusyMessage(string message)
        {
            // Does nothing until some Busy message's view has been built.
            if (_busyMessageTextView != null)
            {
                _busyMessageTextView.Text = message;
            }
        }
        private PlotModel CreateDemoPlotModel(PlotData plotData)
        {
            // The title is always the same fixed text, whatever the data.
            var plot = new PlotModel { Title = "OxyPlot Demo" };

            // The single function series comes from Fx over the plot's x range, so the AxisChanged
            // handler below can find it as the first series.
            var functionSeries = new CustomFunctionSeries(plotData.Fx,plotData.XMin, plotData.XMax, 0.1);
            plot.Series.Add(functionSeries);

            // Both axes start at the ranges given in PlotData. Panning or zooming then changes the
            // actual range the handler reads.
            var xaxis = new LinearAxis() { Position = AxisPosition.Bottom, Maximum = plotData.XMax, Minimum = plotData.XMin };
            var yaxis = new LinearAxis() { Position = AxisPosition.Left, Maximum = plotData.YMax, Minimum = plotData.YMin };
            // On each x-axis change, the visible minimum and maximum are passed to the first
            // series. The plot is then redrawn with its data refreshed, so the function follows
            // the visible range.
            xaxis.AxisChanged += (sender, e) =>
            {
                LinearAxis axis = sender as LinearAxis;
                if (axis != null)
                {
                    double min = axis.ActualMinimum;
                    double max = axis.ActualMaximum;
                    
                    var currentFunctionSeries = axis.PlotModel.Series.FirstOrDefault() as CustomFunctionSeries;
                    if (currentFunctionSeries != null)
                    {
                        currentFunctionSeries.UpdateMinMax(min, max);
                    }
                    // Passing true makes OxyPlot refresh the series data, not just repaint.
                    plot.InvalidatePlot(true);
                }
            };
            plot.Axes.Add(xaxis);
            plot.Axes.Add(yaxis);
            return plot;
        }
        /// <summary>
        /// On Android N and later, HTML uses the legacy parsing mode. On older versions, each URL
        /// span is swapped for a MyClickableSpan with no action.
        /// </summary>
        protected void SetTextViewHtml(TextView text,  string html)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                text.TextFormatted = Html.FromHtml(html, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                var sequence = Html.FromHtml(html);
                var ssb = new SpannableStringBuilder(sequence);
                // Collects every URL span across the whole parsed text.
                Java.Lang.Object[] spans = ssb.GetSpans(0, sequence.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                foreach (var span in spans)
                {
                    int start = ssb.GetSpanStart(span);
                    int end = ssb.GetSpanEnd(span);
                    var flags = ssb.GetSpanFlags(span);
                    var clickable = new MyClickableSpan(null);
                    // The replacement span keeps the original start, end and flags, so the link
                    // text keeps its range while the URL span itself is removed.
                    ssb.SetSpan(clickable, start, end, flags);
                    ssb.RemoveSpan(span);
                }
                text.TextFormatted = ssb;
            }
        }
    }

    /// <summary>
    /// Stored in the row's Tag, which needs a Java object, so it holds the message and the layouts
    /// found when the row was built.
    /// </summary>
    internal class ViewHolder : Java.Lang.Object
    {
        public ChatMessage ChatMessage { get; set; }
        public LinearLayout BubbleRootLayout { get; set; }
        public ImageView BubbleIcon { get; set; }
        public ViewGroup BubbleDynamicLayout { get; set; }
        public LinearLayout BubbleIntermediateLayout { get; set; }
    }

    /// <summary>
    /// Passes the ad's loaded event to the action given at construction, after the base handler
    /// runs.
    /// </summary>
    internal class AdMobListener : AdListener
    {
        private readonly System.Action _onAdLoaded;

        public AdMobListener(Action onAdLoaded)
        {
            _onAdLoaded = onAdLoaded;
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            _onAdLoaded();
        }
    }
    
    /// <summary>
    /// With a null action, as SetTextViewHtml passes, a tap does nothing beyond the span's base
    /// behaviour.
    /// </summary>
    internal class MyClickableSpan : ClickableSpan
    {
        private Action<View> _click;

        public MyClickableSpan(Action<View> click)
        {
            _click = click;
        }

        public override void OnClick(View widget)
        {
            _click?.Invoke(widget);
        }
    }
}
