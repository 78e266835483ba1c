/*
 * Runs the solver screen: activation shows the math editor and share button, hides the topic
 * views, sets up the ad view, notifies the chatbot, and then either loads an ad or starts the
 * guided tour. Solving goes from the editor tree through validation to SolveProblem(tree), which
 * posts a copy to the chatbot, clears and locks the editor, converts the tree to MathML and hands
 * it to SolveAsync. SolveAsync runs the blocking API call on a background task and sends the
 * outcome to analytics and the chatbot. Chat callbacks can open a popup of alternative actions,
 * and picking one re-solves the same MathML with that action's code. The nested SolverShowcase
 * steps a counter through tour screens and calls back into this builder when it starts and stops.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.InputMethodServices;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Com.Github.Tormelix.Showcaseview;
using Com.Github.Tormelix.Showcaseview.Targets;
using DaldeNex.MathPad.Droid;
using DaldeNex.WebApi.Client;
using DaldeNex.ServiceContract;
using Mathematics.MathEditor.Core;
using Button = Android.Widget.Button;
using Point = Android.Graphics.Point;

namespace DaldeNex.MathPad.Droid.UiBuilders
{
    /// <summary>
    /// Implements the chat-listener callbacks so chat messages can open the examples screen or the
    /// action popup. The base class's Activated flag decides whether a loaded ad may become
    /// visible.
    /// </summary>
    class SolverUiBuilder : UiBuilder, IMathChatListener
    {
        private readonly EduApi _eduApi;
        private readonly Activity _context;
        private readonly Chatbot _chatbot;
        private readonly IMathTreeValidator _mathTreeValidator;

        private readonly MathEditorLayout _inputMathEditor;
        private readonly ViewGroup _mainTopProblemLayout;
        private readonly ImageButton _changeTopicButton;
        private readonly ImageButton _shareButton;
        private readonly AdView _adView;
        private readonly UserSettingsService _userSettingsService;

        public SolverShowcase Showcase { get; private set; }

        /// <summary>
        /// Only context is checked for null. Every view is looked up by id in the activity, so the
        /// activity's layout must already be set, or FindViewById returns null and the Click
        /// subscription below throws.
        /// </summary>
        public SolverUiBuilder(Activity context, Chatbot chatbot, IMathTreeValidator mathTreeValidator)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            _context = context;
            _chatbot = chatbot;
            _mathTreeValidator = mathTreeValidator;
            _eduApi = Global.Api;

            _inputMathEditor = _context.FindViewById<MathEditorLayout>(Resource.Id.main_input_math_editor);
            _mainTopProblemLayout = _context.FindViewById<ViewGroup>(Resource.Id.main_top_problem_layout);
            _changeTopicButton = _context.FindViewById<ImageButton>(Resource.Id.main_change_topic_button);
            _shareButton = _context.FindViewById<ImageButton>(Resource.Id.main_share_button);
            _shareButton.Click += _shareButton_Click;
            _adView = _context.FindViewById<AdView>(Resource.Id.main_ad_view);

            // A null Username is passed when there is no current user.
            _userSettingsService = new UserSettingsService(Global.CurrentUser?.Username, context);

            // The showcase gets this builder's start and finish handlers, so ads are hidden while
            // the tour runs and reloaded when it stops.
            Showcase = new SolverShowcase(_context, _userSettingsService, this.OnShowcaseStart, this.OnShowcaseFinish);
        }

        /// <summary>
        /// Shares a fixed plain-text message through a system chooser. Any exception is logged and
        /// shown as a toast instead of reaching the caller.
        /// </summary>
        private void _shareButton_Click(object sender, EventArgs e)
        {
            try
            {
                var sendIntent = new Intent();
                sendIntent
                    .SetAction(Intent.ActionSend)
                    .SetType("text/plain")
                    .PutExtra(Intent.ExtraSubject, _context.GetString(Resource.String.MainActivity_ShareSubject))
                    .PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=ru.daldenex.mathpad");

                _context.StartActivity(Intent.CreateChooser(sendIntent, _context.GetString(Resource.String.MainActivity_ShareTitle)));

                Analytics.PostEvent(_context, Analytics.AppShare);
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to share content.", ex);
                MessageBox.ShowToastError(_context, _context.GetString(Resource.String.MessageBox_ShareException));
            }
        }

        public override void Activate()
        {
            base.Activate();

            _inputMathEditor.MathEditorView.Watermark = _context.GetString(Resource.String.EditorWatermark);
            _inputMathEditor.Visibility = ViewStates.Visible;
            _inputMathEditor.RequestFocus();

            _mainTopProblemLayout.Visibility = ViewStates.Gone;
            _changeTopicButton.Visibility = ViewStates.Gone;
            _shareButton.Visibility = ViewStates.Visible;

            // The callback checks Activated when the ad arrives, so an ad that finishes loading
            // after this builder is deactivated stays hidden.
            _adView.AdListener = new AdMobListener(() => { if (Activated) _adView.Visibility = ViewStates.Visible; });

            _context.Title = _context.GetString(Resource.String.SolverActivity_Title);

            _chatbot.OnSolverLunch();

            // Three outcomes: a finished tour loads the ad now; an unfinished tour on a later run
            // starts the tour, and OnShowcaseFinish loads the ad afterwards; on the first run
            // neither happens.
            if (_userSettingsService.SolverTourTaken)
            {
                var adRequest = new AdRequest.Builder().Build();
                _adView.LoadAd(adRequest);
            }
            else if (!_userSettingsService.IsFirstRun)
            {
                Showcase.Start();
            }
        }

        /// <summary>
        /// The editor stays read-only for the whole request, and the finally block unlocks it on
        /// success and on failure. mathMl is set before the await, so the catch can include it in
        /// the analytics message.
        /// </summary>
        public async Task SolveProblem(IMathTreeElement mathTree)
        {
            string mathMl = null;

            try
            {
                // The chatbot receives a copy because the editor's tree is replaced on the next
                // line.
                _chatbot.OnUserMathTreeSubmit(mathTree.Copy(), true);

                _inputMathEditor.MathEditorView.MathTree = new Leaf();
                _inputMathEditor.MathEditorView.IsReadOnly = true;

                mathMl = MathTree.SaveMathMl(mathTree);

                await SolveAsync(mathMl);
            }
            catch (Exception ex)
            {
                // The MathML text is logged only for an HTTP 400 response with non-empty MathML.
                // Other failures, including a failed conversion where mathMl is still null, use
                // the generic message.
                var webApiEx = ex as WebApiProxyResponseException;
                if (webApiEx != null && !string.IsNullOrEmpty(mathMl) && webApiEx.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    Analytics.OnException($"Unable to solve a problem. \"{mathMl}\"", ex);
                }
                else
                {
                    Analytics.OnException("Unable to solve a problem.", ex);
                }

                _chatbot.OnError(ex);
            }
            finally
            {
                _inputMathEditor.MathEditorView.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Returns without solving when validation fails. The overload it awaits handles its own
        /// exceptions, and the editor is unlocked once the request has finished.
        /// </summary>
        public async void SolveProblem()
        {
            // Because this method is async void, a caller cannot await it or observe its
            // exceptions, so this catch is the only place they are handled.
            try
            {
                var mathTree = _inputMathEditor.MathEditorView.MathTree;

                if (!_mathTreeValidator.ValidateMathTree(mathTree))
                    return;

                await this.SolveProblem(mathTree);
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to solve a problem", ex);
                _chatbot.OnError(ex);
            }
            finally
            {
                _inputMathEditor.MathEditorView.IsReadOnly = false;
            }
        }

        /// <summary>
        /// The Task from the tree overload is not awaited. Errors from the solve itself are handled
        /// inside that overload's catch.
        /// </summary>
        public void SubmitExample(string mathMl)
        {
            SolveProblem(MathTree.ParseMathMl(mathMl));
        }

        /// <summary>
        /// actionCode is null for a normal solve, and the popup passes an alternative action's
        /// code. The blocking Solve call runs on a background task so the UI thread is not held,
        /// and the await resumes on the calling context before any views are touched.
        /// </summary>
        private async Task<bool> SolveAsync(string mathMl, string actionCode = null)
        {
            var solverParams = new SolverParametersDto
            {
                MathMl = mathMl,
                ActionCode = actionCode,
            };

            var result = await Task.Factory.StartNew(() => _eduApi.Solve(solverParams));

            // When the activity is finishing, the result is dropped without touching views or the
            // chatbot, and it still counts as handled.
            if (_context.IsFinishing)
            {
                return true;
            }

            // A non-null result whose status is not NoSolution and that has no steps sends nothing
            // to analytics or the chat, but it still returns true.
            if (result != null)
            {
                if (result.Status == SolverResultStatusesDto.NoSolution)
                {
                    Analytics.NoSolution(_context);
                    _chatbot.OnNoSolution(result);
                }
                else if (result.Steps != null && result.Steps.Any())
                {
                    Analytics.OnSolved(_context);
                    _chatbot.OnSolved(solverParams, result);
                }

                return true;
            }
            else
            {
                // A null result reaches the chatbot as a generic exception, and the method returns
                // false.
                Analytics.SolutionError(_context);
                _inputMathEditor.MathEditorView.IsReadOnly = false;
                _chatbot.OnError(new Exception());

                return false;
            }
        }

        /// <summary>
        /// The listener is cleared first so an ad that finishes loading during the tour cannot make
        /// the view visible.
        /// </summary>
        public void OnShowcaseStart()
        {
            _adView.AdListener = null;
            _adView.Visibility = ViewStates.Gone; // скрыть, а затем выставить listener, чтобы закэшировать (onAdLoaded вызывается только при первой загрузке)
        }

        /// <summary>
        /// Called from SolverShowcase.Stop through the onFinish action, so every way the tour ends
        /// brings the ad back.
        /// </summary>
        public void OnShowcaseFinish()
        {
            var adRequest = new AdRequest.Builder().Build();
            _adView.LoadAd(adRequest);

            _adView.AdListener = new AdMobListener(() => { if (Activated) _adView.Visibility = ViewStates.Visible; });
        }

        /// <summary>
        /// Starts the examples screen for a result with request code 0. If the activity cannot be
        /// started, the error is logged and shown in the chat.
        /// </summary>
        public void ShowExamples()
        {
            try
            {
                var intent = new Intent(_context, typeof(ExamplesActivity));
                _context.StartActivityForResult(intent, 0);
            }
            catch (Exception ex)
            {
                Analytics.OnException($"Unable to start activity \"{typeof(ExamplesActivity).Name}\"", ex);
                _chatbot.OnError(ex);
            }
        }

        /// <summary>
        /// Only messages that carry both the request parameters and its result offer alternative
        /// actions.
        /// </summary>
        public void OnExpand(ChatMessage chatMessage)
        {
            if (chatMessage.SolverParams != null && chatMessage.SolverResult != null)
            {
                this.ShowChangeActionPopup(chatMessage.SolverParams, chatMessage.SolverResult);
            }
        }

        /// <summary>
        /// Any tapped message opens the examples screen, whatever its content.
        /// </summary>
        public void OnTap(ChatMessage chatMessage)
        {
            ShowExamples();
        }

        public void OnTap(ChatMessage chatMessage, string requestId)
        {
        }

        public void OnSolved()
        {
        }

        /// <summary>
        /// Each alternative action is wrapped so the adapter shows its Name through ToString.
        /// Picking an item closes the dialog and re-solves the original MathML with that action's
        /// code. If AlternativeActions is null, Select throws, and the outer catch logs the
        /// exception and rethrows it.
        /// </summary>
        private void ShowChangeActionPopup(SolverParametersDto solverParams, SolverResultDto solverResult)
        {
            try
            {
                var builder = new AlertDialog.Builder(_context);

                var changeActionLayout = _context.LayoutInflater.Inflate(Resource.Layout.solver_change_action_popup, null);
                builder.SetView(changeActionLayout);

                // The empty handler is enough to close the dialog, because AlertDialog buttons
                // dismiss it on click.
                builder.SetNegativeButton(Resource.String.Common_Close, (o, e) => { });

                builder.SetCancelable(true);

                var alertDialog = builder.Create();

                var actionsListView = changeActionLayout.FindViewById<ListView>(Resource.Id.solver_change_action_popup_actions_list);

                var adapter = new ArrayAdapter(_context, Resource.Layout.solver_change_action_item, Resource.Id.solver_change_action_text,
                    solverResult.AlternativeActions.Select(e => new SolverActionListItem(e)).ToArray());
                actionsListView.Adapter = adapter;

                // The handler is an async lambda, so its own try/catch is the only thing that
                // stops a failed request from going unobserved.
                actionsListView.ItemClick += async (sender, args) =>
                {
                    var listItem = actionsListView.GetItemAtPosition(args.Position) as SolverActionListItem;
                    alertDialog.Dismiss();

                    if (listItem != null)
                    {
                        // A failure of the request goes to analytics and to the chat, as in
                        // SolveProblem.
                        try
                        {
                            await SolveAsync(solverParams.MathMl, listItem.Action.Code);
                        }
                        catch (Exception ex)
                        {
                            Analytics.OnException("Unable to solve a problem.", ex);
                            _chatbot.OnError(ex);
                        }
                    }
                };

                // When the activity is finishing, the dialog is built but never shown.
                if (_context.IsFinishing)
                {
                    return;
                }

                alertDialog.Show();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show Select Action popup in SolverUiBuilder.", ex);
                throw;
            }
        }

        /// <summary>
        /// Gives the tour a point at the view's left edge and vertical middle, in window
        /// coordinates. For example, a view at (0, 200) with height 100 yields (0, 250). Point
        /// recomputes the location on every read, so it follows the view if it moves.
        /// </summary>
        public class CustomViewTarget : ViewTarget
        {
            private readonly View _view;

            public CustomViewTarget(View view) : base(view)
            {
                _view = view;
            }

            public override Point Point => GetPoint();

            public Point GetPoint()
            {
                var coordinates = new int[2];
                _view.GetLocationInWindow(coordinates);
                var x = coordinates[0];
                var y = coordinates[1] + (_view.Height / 2);

                return new Point(x, y);
            }
        }

        public class SolverShowcase : Java.Lang.Object, View.IOnClickListener
        {
            private ShowcaseView _showcaseView;
            /// <summary>
            /// The current tour screen, from 1 to 5; any later value ends the tour.
            /// </summary>
            private int _showcase = 1;
            /// <summary>
            /// While this holds a key, the tour moves on only when that key is pressed.
            /// </summary>
            private Keycode? _awaitingForKeyCode;

            private readonly Activity _context;
            private readonly UserSettingsService _userSettingsService;
            private readonly Action _onStart;
            private readonly Action _onFinish;

            private readonly MathEditorLayout _inputMathEditor;
            private readonly CustomKeyboardView _keyboardView;

            public SolverShowcase(Activity context, UserSettingsService userSettingsService, Action onStart, Action onFinish)
            {
                _context = context;
                _userSettingsService = userSettingsService;
                _onStart = onStart;
                _onFinish = onFinish;

                _inputMathEditor = _context.FindViewById<MathEditorLayout>(Resource.Id.main_input_math_editor);
                _keyboardView = _context.FindViewById<CustomKeyboardView>(Resource.Id.main_custom_keyboard_view);
            }

            /// <summary>
            /// Resets the step state so the tour can be run again. onStart is called first so the
            /// ads are hidden before the overlay appears, and the overlay's button is routed to
            /// OnClick.
            /// </summary>
            public void Start()
            {
                _onStart();

                var target = new CustomViewTarget(_inputMathEditor);

                _showcase = 1;
                _awaitingForKeyCode = null;

                _showcaseView = new ShowcaseView.Builder(_context)
                    .SetTarget(target)
                    .WithMaterialShowcase()
                    .SetContentTitle(_context.GetString(Resource.String.ShowcaseSolver_Text1))
                    .SetStyle(Resource.Style.ShowcaseView)
                    .Build();

                _showcaseView.OverrideButtonClick(this);
            }

            /// <summary>
            /// True from Start until Stop releases the view.
            /// </summary>
            public bool InProcess() => _showcaseView != null;

            /// <summary>
            /// Returns false only when a key is awaited and a different one arrives. For example,
            /// at step 2 (awaiting Num2), pressing Num3 returns false, while pressing Num2 clears
            /// the wait, moves to step 3 and returns true.
            /// </summary>
            public bool ShouldHandleKeyEvent(Keycode keycode)
            {
                if (_awaitingForKeyCode.HasValue)
                {
                    if (_awaitingForKeyCode == keycode)
                    {
                        _awaitingForKeyCode = null;
                        ShowNextScreen();
                        return true;
                    }
                    
                    return false;
                }

                return true;
            }

            #region IOnClickListener implementation
            public void OnClick(View v)
            {
                ShowNextScreen();
            }
            #endregion

            /// <summary>
            /// Screens in order: 2 points at the Num2 key with Text2, 3 at NumpadMultiply with
            /// Text4, 4 at Num3 with Text3, and 5 at the floating button with Text5 while it waits
            /// for Enter. Step 6 and later stop the tour, as does any missing key or button.
            /// </summary>
            private void ShowNextScreen()
            {
                _showcase += 1;

                if (_showcase == 2)
                {
                    // From step 2 on, the button is hidden, so only the awaited keys move the tour
                    // forward.
                    _showcaseView.HideButton();
                    _showcaseView.SetContentTitle(_context.GetString(Resource.String.ShowcaseSolver_Text2));
                    if (!FocusOnKey((int)Keycode.Num2))
                    {
                        this.Stop();
                        return;
                    }
                    _awaitingForKeyCode = Keycode.Num2;
                }
                else if (_showcase == 3)
                {
                    _showcaseView.SetContentTitle(_context.GetString(Resource.String.ShowcaseSolver_Text4));
                    if (!FocusOnKey((int)Keycode.NumpadMultiply))
                    {
                        this.Stop();
                        return;
                    }
                    _awaitingForKeyCode = Keycode.NumpadMultiply;
                }
                else if (_showcase == 4)
                {
                    _showcaseView.SetContentTitle(_context.GetString(Resource.String.ShowcaseSolver_Text3));
                    if (!FocusOnKey((int)Keycode.Num3))
                    {
                        this.Stop();
                        return;
                    }
                    _awaitingForKeyCode = Keycode.Num3;
                }
                else if (_showcase == 5)
                {
                    _showcaseView.SetContentTitle(_context.GetString(Resource.String.ShowcaseSolver_Text5));
                    var fab = _context.FindViewById<FloatingActionButton>(Resource.Id.main_fab);
                    if (fab == null)
                    {
                        this.Stop();
                        return;
                    }
                    _showcaseView.SetTarget(new ViewTarget(fab));
                    // Enter reaches ShouldHandleKeyEvent, which calls this method again with step
                    // 6, and that stops the tour.
                    _awaitingForKeyCode = Keycode.Enter;
                }
                else
                {
                    Stop();
                }
            }

            /// <summary>
            /// Targets the whole keyboard first, then narrows to the centre of the first key whose
            /// Codes contain keyCode, offset by the keyboard's position in the window. For example,
            /// key X 100, width 60, with the keyboard at x 0 gives 130; key Y 20, height 40, with
            /// the keyboard at y 800 gives 840. Returns false when the keyboard has no such key.
            /// </summary>
            private bool FocusOnKey(int keyCode)
            {
                _showcaseView.SetTarget(new ViewTarget(_keyboardView));

                var key = _keyboardView.Keyboard.Keys.FirstOrDefault(e => e.Codes.Contains(keyCode));

                if (key != null)
                {
                    var keyboardCoordinates = new int[2];
                    _keyboardView.GetLocationInWindow(keyboardCoordinates);

                    var x = key.X + (key.Width / 2) + keyboardCoordinates[0];
                    var y = key.Y + (key.Height / 2) + keyboardCoordinates[1];
                    _showcaseView.SetTarget(new PointTarget(x, y));
                    return true;
                }
                
                return false;
            }

            /// <summary>
            /// Marks the tour as taken even when it ends early on a missing key or button, so
            /// Activate does not start it again. It then calls onFinish to restore ads and posts
            /// the completion event every time.
            /// </summary>
            private void Stop()
            {
                _userSettingsService.SolverTourTaken = true;

                _awaitingForKeyCode = null;
                if (_showcaseView != null)
                {
                    _showcaseView.Hide();
                    _showcaseView.Dispose();
                    _showcaseView = null;
                }

                _onFinish();

                Analytics.PostEvent(_context, Analytics.ShowcaseCompletedEvent);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the ArrayAdapter can hold it. ToString supplies the
        /// text each row shows.
        /// </summary>
        private class SolverActionListItem : Java.Lang.Object
        {
            internal readonly SolverActionDto Action;

            public SolverActionListItem(SolverActionDto action)
            {
                Action = action;
            }

            public override string ToString()
            {
                return Action.Name;
            }
        }
    }
}
