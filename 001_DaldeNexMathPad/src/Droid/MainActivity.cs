/*
 * Hosts the main screen: an input math editor, a read-only problem editor, a custom keyboard, a
 * chat list and a navigation drawer. OnCreate wires these up in order, builds the solver and
 * training UI builders over one shared Chatbot, and then picks a mode through the same handler the
 * drawer uses. Key presses and the submit button go through OnKeyPressed, which sends Enter, help
 * and examples to the active builder and swaps keyboard layouts itself. Input trees are checked
 * against a fixed validator list, and a popup explains any failure. For signed-in users, a timer
 * reloads chat info every five seconds to refresh the inbox unread count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Ads;
using Android.InputMethodServices;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using DaldeNex.MathPad.Droid.Activities;
using DaldeNex.MathPad.Droid.UiBuilders;
using DaldeNex.ServiceContract;
using JavaObject = Java.Lang.Object;

using Android.Graphics.Drawables;
using DaldeNex.MathPad.Droid.Shared;
using Mathematics.MathEditor.Core;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Refractored.Controls;
using DaldeNex.MathPad;
using Android.Support.V4.Content;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace DaldeNex.MathPad.Droid
{
	/// <summary>
	/// Main activity used to display math tree editor, solve math problems, train math tasks.
	/// </summary>
	[Activity(Label = "MathStudio", NoHistory = false, Icon = "@drawable/icon")]
	public class MainActivity : AppCompatActivity, IMathTreeValidator, NavigationView.IOnNavigationItemSelectedListener, IMathChatListener
	{
		#region Fields
		#region Static Fields
		/// <summary>
		/// Runs once, before any instance exists. It creates the shared Paints and hands them to
		/// the measuring context, so every editor measures with the same paints; OnCreate later
		/// calls Paints.Init with the activity.
		/// </summary>
		static MainActivity()
		{
			Paints = new Paints();
			Init.MeasuringContext = new DroidMeasuringContext(Paints);
		}

		internal static readonly Paints Paints;
		#endregion

		#region Private Fields
		private CredentialStore _credentialStore;
		private UserSettingsService _userSettingsService;
		/// <summary>
		/// Applied in this order by both ValidateMathTree and ShowInvalidMathTreePopup. The list is
		/// filled once in the constructor and reused for every check.
		/// </summary>
		private readonly List<IMathTreeElementValidator> _inputMathTreeValidators;
		private NavigationView _navigationView;
		private MathEditorLayout _inputMathEditor;
		private MathEditorLayout _problemMathEditor;
		private Chatbot _chatbot;
		private SolverUiBuilder _solverUiBuilder;
		private TrainingUiBuilder _trainingUiBuilder;
		/// <summary>
		/// Holds the builder last activated from the drawer. It is deactivated before another
		/// builder is activated, so switching modes never leaves the previous one active.
		/// </summary>
		private UiBuilder _lastUiBuilder;
		private KeyboardView _keyboardView;
		/// <summary>
		/// True while minority_keyboard is the chosen main layout, false for minority_keyboard2.
		/// RestoreKeyboardKeyCode reads it to return to the right layout after the alternative one.
		/// </summary>
		private bool _keyboardLayout;
		/// <summary>
		/// Holds the "CONTEXT" intent extra. The value "Training" makes training the default mode
		/// for a signed-in user.
		/// </summary>
		private string _context;
		private CircleImageView _avatarImageView;

		/// <summary>
		/// Guards the inbox menu update in LoadUserChatInfoAsync, whose continuations run off the
		/// UI thread and can overlap when timer ticks come close together.
		/// </summary>
		private readonly object _lockObject = new object();
		#endregion

		#region Constants

		/// <summary>
		/// Request code passed to StartActivityForResult for UserSettingsActivity and matched again
		/// in OnActivityResult.
		/// </summary>
		private const int UserSettingCode = 1000;

		/// <summary>
		/// Custom key codes from the keyboard XML, cast to Keycode so OnKeyPressed can compare them
		/// in the same chain as Keycode.Enter.
		/// </summary>
		private const Keycode HelpKeyCode = (Keycode)CustomKeyCodes.Help;
		private const Keycode SwitchKeyboardKeyCode = (Keycode)CustomKeyCodes.ChangeKeyboardLayout;
		private const Keycode AlternativeKeyboardKeyCode = (Keycode)CustomKeyCodes.HideKeyboad;
		private const Keycode RestoreKeyboardKeyCode = (Keycode)CustomKeyCodes.ShowKeyboad;
		private const Keycode ExamplesKeyCode = (Keycode)CustomKeyCodes.ShowExamples;

		#endregion

		/// <summary>
		/// Fires ChatTimer_Elapsed every 5000 ms on a thread-pool thread. It is created only for
		/// signed-in users.
		/// </summary>
		private Timer _chatTimer;
		#endregion

		#region Constructors

		public MainActivity()
		{
			_inputMathTreeValidators = new List<IMathTreeElementValidator>
			{
				new NullOrEmptyLeafValidator(),
				new SingleLeftParenthesisValidator(),
				new SingleRightParenthesisValidator(),
				new ExpressionStartEndValidator(),
				new SingleOperationValidator(),
				new LogValidator(),
			};
		}
		#endregion

		#region Public Methods

		protected override void OnCreate(Bundle bundle)
		{
			// Order matters here. The drawer must exist before SetDefaultMenuItem, the Chatbot
			// before the builders that take it, and both builders before SetDefaultMenuItem
			// activates one of them.
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Main);
			
			Analytics.OnMainActivityOpen(this);
			Paints.Init(this);

			// The editor line indent is three times the LineIndent dimension resource.
			Init.LineIndent = Resources.GetDimension(Resource.Dimension.LineIndent) * 3;
			_userSettingsService = new UserSettingsService(Global.CurrentUser?.Username, this);
			_credentialStore = new CredentialStore(ApplicationInfo.PackageName);

			InitDrawerAndToolBar();
			InitMathChat();
			InitMathEditors();
			InitKeyboard();

			_solverUiBuilder = new SolverUiBuilder(this, _chatbot, this);
			_trainingUiBuilder = new TrainingUiBuilder(this, _chatbot, this);

			_context = Intent.GetStringExtra("CONTEXT");

			SetDefaultMenuItem();

			if (Global.CurrentUser != null)
			{
				LoadAvatarAsync();
			}	

			// The inbox item starts hidden. LoadUserChatInfoAsync shows it once chats are loaded.
			var inboxItem = _navigationView.Menu.FindItem(Resource.Id.nav_inbox);
			inboxItem?.SetVisible(false);

			if (Global.CurrentUser != null)
			{
				_chatTimer = new Timer(5000);
				_chatTimer.Elapsed += ChatTimer_Elapsed;
				_chatTimer.Start();
				LoadUserChatInfoAsync();
			}

			// The welcome popup is shown after the default mode is chosen, so its OK button can
			// start the solver tour when the solver is active.
			if (_userSettingsService.IsFirstRun)
			{
				ShowWelcomePopup();
			}

			MobileAds.Initialize(this, "ca-app-pub-0000000000000000~0000000000");
		}

		/// <summary>
		/// Fetches the avatar on a background task and passes it to SetAvatar on the UI thread. A
		/// failure is only reported to Analytics and leaves the current image. Global.CurrentUser
		/// must be non-null, because the task dereferences it.
		/// </summary>
		public void LoadAvatarAsync()
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					var avatar = Global.Api.GetAvatar();
					Global.CurrentUser.AvatarMini = avatar;
					RunOnUiThread(() => { SetAvatar(Global.CurrentUser.AvatarMini); });
				}
				catch (Exception e)
				{
					Analytics.OnException("An error has occurred while loading account avatar.", e);
				}
			});
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Picks training only for a signed-in user whose saved state is Training or who arrived
		/// with CONTEXT "Training"; everyone else gets the solver. For example, a guest with a
		/// saved Training state still lands in the solver, so the login popup is avoided.
		/// </summary>
		private void SetDefaultMenuItem()
		{
			IMenuItem defaultItem;

			if (Global.CurrentUser != null
				&& (_userSettingsService.MainActivityState == MainActivityStates.Training
				|| _context == "Training"))
			{
				defaultItem = _navigationView.Menu.FindItem(Resource.Id.nav_training);
			}
			else
			{
				defaultItem = _navigationView.Menu.FindItem(Resource.Id.nav_solver);
			}

			_navigationView.SetCheckedItem(defaultItem.ItemId);
			// Calling the listener directly runs the same activation path as a drawer tap.
			// SetCheckedItem on its own only marks the item as checked.
			OnNavigationItemSelected(defaultItem);
		}

		private void InitMathChat()
		{
			var listView = FindViewById<ListView>(Resource.Id.chat_listView);
			// AlwaysScroll together with StackFromBottom keeps the newest messages visible at the
			// bottom of the list.
			listView.TranscriptMode = TranscriptMode.AlwaysScroll;
			listView.StackFromBottom = true;

			// The adapter starts empty. The Chatbot receives it, and messages reach the list
			// through the Chatbot.
			var chatAdapter = new MathChatAdapter(this, new List<ChatMessage>(), listView);
			_chatbot = new Chatbot(this, chatAdapter, this);

			listView.Adapter = chatAdapter;
			listView.ItemClick += ListView_ItemClick;
		}

		private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Tapping a message that carries a math tree loads a copy into the input editor, so
			// the editor does not work on the tree object held by the chat.
			var mathTree = _chatbot.GetMathTree(e.Position);
			if (mathTree != null)
				_inputMathEditor.MathEditorView.MathTree = mathTree.Copy();
		}

		private void InitMathEditors()
		{
			_inputMathEditor = FindViewById<MathEditorLayout>(Resource.Id.main_input_math_editor);
			_problemMathEditor = FindViewById<MathEditorLayout>(Resource.Id.problem_to_solve_layout);
			_problemMathEditor.MathEditorView.IsReadOnly = true;

			var submitButton = FindViewById<FloatingActionButton>(Resource.Id.main_fab);
			submitButton.Click += SubmitButton_Click;
		}

		private void InitKeyboard()
		{
			var keyboard = new Keyboard(this, Resource.Xml.minority_keyboard);
			_keyboardLayout = true;
			// Starts on minority_keyboard, which matches _keyboardLayout being true.
			_keyboardView = (CustomKeyboardView)FindViewById(Resource.Id.main_custom_keyboard_view);
			_keyboardView.Keyboard = keyboard;
			_keyboardView.OnKeyboardActionListener = new MyKeyboardListener(this, OnKeyPressed);
			_keyboardView.Visibility = ViewStates.Visible;
			_keyboardView.Enabled = true;
		}

		/// <summary>
		/// Returns true when the key is consumed here and false for any other key, leaving that key
		/// to the caller. While the solver showcase runs, any key it does not accept is swallowed
		/// before other checks.
		/// </summary>
		private bool OnKeyPressed(Keycode key)
		{
			if (_solverUiBuilder.Activated
				&& _solverUiBuilder.Showcase.InProcess()
				&& !_solverUiBuilder.Showcase.ShouldHandleKeyEvent(key))
			{
				return true;
			}

			// Enter checks the solution in training, or solves in solver mode. It is consumed even
			// when neither builder is active.
			if (key == Keycode.Enter)
			{
				if (_trainingUiBuilder.Activated)
					_trainingUiBuilder.CheckSolution();

				else if (_solverUiBuilder.Activated)
					_solverUiBuilder.SolveProblem();

				return true;
			}

			// Help starts the solver tour unless one is already running; in training it asks for
			// help instead.
			if (key == HelpKeyCode)
			{
				if (_solverUiBuilder.Activated && !_solverUiBuilder.Showcase.InProcess())
				{
					_solverUiBuilder.Showcase.Start();
				}
				else if (_trainingUiBuilder.Activated)
					_trainingUiBuilder.HelpToSolve();

				return true;
			}

			if (key == ExamplesKeyCode)
			{
				if (_solverUiBuilder.Activated && !_solverUiBuilder.Showcase.InProcess())
				{
					_solverUiBuilder.ShowExamples();
				}

				return true;
			}

			//Кнопка "Клавиатура"
			if (key == SwitchKeyboardKeyCode)
			{
				// Toggles between the two main layouts and records which one is now shown.
				if (_keyboardLayout)
				{
					_keyboardLayout = false;
					_keyboardView.Keyboard = new Keyboard(this, Resource.Xml.minority_keyboard2);
					return true;
				}
				else
				{
					_keyboardLayout = true;
					_keyboardView.Keyboard = new Keyboard(this, Resource.Xml.minority_keyboard);
					return true;
				}
			}

			if (key == AlternativeKeyboardKeyCode)
			{
				// _keyboardLayout is left unchanged, so RestoreKeyboardKeyCode can return to
				// whichever main layout was showing before.
				_keyboardView.Keyboard = new Keyboard(this, Resource.Xml.minority_keyboard7);
				return true;
			}

			if (key == RestoreKeyboardKeyCode)
			{
				if (_keyboardLayout)
				{
					_keyboardView.Keyboard = new Keyboard(this, Resource.Xml.minority_keyboard);
				}
				else
				{
					_keyboardView.Keyboard = new Keyboard(this, Resource.Xml.minority_keyboard2);
				}

				return true;
			}

			return false;
		}

		private void InitDrawerAndToolBar()
		{
			var toolbar = (Toolbar)FindViewById(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);

			var drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

			#region Setting menu header
			_navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);

			var header = _navigationView.GetHeaderView(0);
			// Signed-in users see their name, email and a clickable avatar, and the login item is
			// hidden. Guests get no header and no logout item.
			if (Global.CurrentUser != null)
			{
				header.FindViewById<TextView>(Resource.Id.menuHeaderUserName).Text = Global.CurrentUser.Username;
				header.FindViewById<TextView>(Resource.Id.menuHeaderUserEmail).Text = Global.CurrentUser.Email;

				_avatarImageView = header.FindViewById<CircleImageView>(Resource.Id.menuHeaderAvatar);
				_avatarImageView.Click += ImageViewOnClick;
				var signIn = _navigationView.Menu.FindItem(Resource.Id.nav_login);
				signIn.SetVisible(false);
			}
			else
			{
				header.Visibility = ViewStates.Gone;

				var logout = _navigationView.Menu.FindItem(Resource.Id.nav_logout);
				logout.SetVisible(false);
			}

			#endregion

			_navigationView.SetNavigationItemSelectedListener(this);

			// The null check is needed because InitMathEditors runs after this method, so
			// _inputMathEditor may not be set yet.
			drawerLayout.DrawerClosed += (sender, e) =>
			{
				if (_inputMathEditor != null)
				{
					_inputMathEditor.RequestFocus();
				}
			};

			var drawerToggle = new ActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.menu_open, Resource.String.menu_close);
			drawerToggle.DrawerIndicatorEnabled = true;


			drawerLayout.AddDrawerListener(drawerToggle);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);

			// SyncState runs after the listener is added, so the toggle icon matches the drawer's
			// current state.
			drawerToggle.SyncState();
		}

		private void ImageViewOnClick(object sender, EventArgs eventArgs)
		{
			var intent = new Intent(this, typeof(UserSettingsActivity));
			StartActivityForResult(intent, UserSettingCode);
		}

		/// <summary>
		/// Menu item click
		/// </summary>
		public bool OnNavigationItemSelected(IMenuItem menuItem)
		{
			try
			{
				var drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
				drawerLayout.CloseDrawers();

				// Solver and training deactivate the previous builder, activate the new one and
				// save the mode in settings, so the next launch starts there. For a guest,
				// training shows the login popup and returns false, so the item is not selected.
				if (Resource.Id.nav_solver == menuItem.ItemId)
				{
					if (_lastUiBuilder != null) _lastUiBuilder.Deactivate();
					_solverUiBuilder.Activate();
					_lastUiBuilder = _solverUiBuilder;
					_userSettingsService.MainActivityState = MainActivityStates.Solver;
				}
				else if (Resource.Id.nav_training == menuItem.ItemId)
				{
					if (Global.CurrentUser == null)
					{
						ShowLoginRequiredPopup("Training");
						return false;
					}

					if (_lastUiBuilder != null) _lastUiBuilder.Deactivate();
					_trainingUiBuilder.Activate();
					_lastUiBuilder = _trainingUiBuilder;
					_userSettingsService.MainActivityState = MainActivityStates.Training;
				}
				else if (Resource.Id.nav_logout == menuItem.ItemId)
				{
					// Logout deletes the stored credentials, starts LoginActivity as a new task
					// that clears the back stack, and finishes this activity.
					if (Global.CurrentUser != null)
					{
						_credentialStore.DeleteCredentials(Global.CurrentUser.Username);
						Global.OnLogout();
					}
					var intent = new Intent(this, typeof(LoginActivity));
					intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
					StartActivity(intent);
					Finish();
				}
				else if (Resource.Id.nav_login == menuItem.ItemId)
				{
					var intent = new Intent(this, typeof(LoginActivity));
					StartActivity(intent);
				}
				else if (Resource.Id.nav_about == menuItem.ItemId)
				{
					var intent = new Intent(this, typeof(AboutActivity));
					StartActivity(intent);
				}
				else if (Resource.Id.nav_rate_app == menuItem.ItemId)
				{
					GooglePlay.GoToMarket(this);
				}
				else if (Resource.Id.nav_inbox == menuItem.ItemId)
				{
					var intent = new Intent(this, typeof(ChatsActivity));
					StartActivity(intent);
				}

				return true;
			}
			catch (Exception e)
			{
				// Logs the failing item id and rethrows the exception.
				Analytics.OnException($"An error has occurred navigation to menu item id \"{menuItem.ItemId}\"", e);
				throw;
			}
		}

		/// <summary>
		/// Popup window for first application launch
		/// </summary>
		private void ShowWelcomePopup()
		{
			// The dialog is not cancelable, so OK is the only way out. OK clears the first-run
			// flag and starts the solver tour if the solver is active and the tour has not been
			// taken.
			try
			{
				var builder = new AlertDialog.Builder(this);
				builder.SetView(LayoutInflater.Inflate(Resource.Layout.WelcomePopup, null));
				builder.SetCancelable(false)
				  .SetPositiveButton(Resource.String.ok, new EventHandler<DialogClickEventArgs>(delegate
				  {
					  _userSettingsService.IsFirstRun = false;
					  if (_solverUiBuilder.Activated
						  && !_userSettingsService.SolverTourTaken)
					  {
						  _solverUiBuilder.Showcase.Start();
					  }
				  }));

				// Skips showing a dialog when the activity is already finishing.
				if (IsFinishing) return;
				builder.Create().Show();
			}
			catch (Exception e)
			{
				Analytics.OnException("Unable to show Welcome popup in Main activity.", e);
				throw;
			}
		}

		/// <summary>
		/// Popup window forcing user to use login page
		/// </summary>
		private void ShowLoginRequiredPopup(string context)
		{
			// OK opens LoginActivity, adding the context as the "CONTEXT" extra only when it is
			// non-empty; this activity reads the same extra in OnCreate. Cancel only closes the
			// dialog.
			try
			{
				var builder = new AlertDialog.Builder(this);
				builder.SetView(LayoutInflater.Inflate(Resource.Layout.LoginRequiredPopup, null));
				builder.SetCancelable(false)
					.SetPositiveButton(Resource.String.login_btn_login, new EventHandler<DialogClickEventArgs>(delegate
					{
						var intent = new Intent(this, typeof(LoginActivity));
						if (!string.IsNullOrEmpty(context))
						{
							intent.PutExtra("CONTEXT", context);
						}
						StartActivity(intent);
					}))
					.SetNegativeButton(Resource.String.login_btn_cancel, new EventHandler<DialogClickEventArgs>(delegate
					{
					}));

				if (IsFinishing) return;
				builder.Create().Show();
			}
			catch (Exception e)
			{
				Analytics.OnException("Unable to show Login Required popup in Main activity.", e);
				throw;
			}
		}

		/// <summary>
		/// Opens FeedbackActivity with the request id in the "RequestId" extra. Failures are logged
		/// and rethrown.
		/// </summary>
		public void SendFeedback(string requestId)
		{
			try
			{
				var intent = new Intent(this, typeof(FeedbackActivity));
				intent.PutExtra("RequestId", requestId);
				StartActivity(intent);
			}
			catch (Exception e)
			{
				Analytics.OnException($"Unable to start activity \"{nameof(FeedbackActivity)}\"", e);
				throw;
			}
		}

		/// <summary>
		/// Popup window for rating application in store after a problem is solved
		/// </summary>
		public void ShowRateAppPopup()
		{
			try
			{
				// Every call counts a solved problem first, and the popup appears only when
				// RatingRequestor says it is time. Positive opens the store and records the
				// request, neutral records never asking again, and negative only closes the
				// dialog.
				RatingRequestor.OnProblemSolved(this);
				if (!RatingRequestor.IsItTimeToAskForRating(this)) return;

				var builder = new AlertDialog.Builder(this);
				var view = LayoutInflater.Inflate(Resource.Layout.RateAppPopup, null);
				builder.SetView(view);

				builder.SetNegativeButton(Resource.String.login_btn_cancel, delegate
				{
				});

				builder.SetPositiveButton(Resource.String.rate_app_positive, delegate
				{
					GooglePlay.GoToMarket(this);
					RatingRequestor.AskForRating(this);
				});

				builder.SetNeutralButton(Resource.String.rate_app_neutral, delegate
				{
					RatingRequestor.NeverAskFotRating(this);
				});

				builder.SetCancelable(false);
				var dialog = builder.Create();

				if (IsFinishing) return;
				dialog.Show();
			}
			catch (Exception e)
			{
				Analytics.OnException("Unable to show rate app popup in Main activity.", e);
				throw;
			}
		}

		/// <summary>
		/// Works on a copy, so validation and the popup see the copy rather than the caller's tree.
		/// An unfilled tree fails before any validator runs. Otherwise the validator list runs, and
		/// any failure shows the popup and returns false.
		/// </summary>
		public bool ValidateMathTree(IMathTreeElement mathTree)
		{
			var copyOfExpressionInput = mathTree.Copy();

			if (!copyOfExpressionInput.IsFilled)
			{
				ShowInvalidMathTreePopup(copyOfExpressionInput);
				return false;
			}
			var validation = new MathTreeElementValidation();
			copyOfExpressionInput.Validate(_inputMathTreeValidators, validation);
			if (!validation.IsValid)
			{
				ShowInvalidMathTreePopup(copyOfExpressionInput);
				return false;
			}
			return true;
		}

		private void ShowInvalidMathTreePopup(IMathTreeElement mathTree)
		{
			try
			{
				var builder = new AlertDialog.Builder(this);
				var view = LayoutInflater.Inflate(Resource.Layout.InvalidExpressionPopup, null);
				var mathEditor = view.FindViewById<MathEditorLayout>(Resource.Id.invalidExpression);
				var textView = view.FindViewById<TextView>(Resource.Id.popup_invalid_input_message);
				mathEditor.MathEditorView.IsReadOnly = true;
				mathEditor.MathEditorView.MathTree = mathTree;
				var validation = new MathTreeElementValidation();
				// Runs the validators again to get their message. When they pass, the method
				// returns without showing a popup.
				mathTree.Validate(_inputMathTreeValidators, validation);
				if (validation.IsValid) return;
				var message = validation.GetMessage();
				// Text is chosen in priority order. An empty leaf hides the editor and shows the
				// empty-input text; next comes an unfilled tree, then the validator message, and
				// otherwise the unknown-error text followed by the help text.
				if (mathTree is Leaf leaf && leaf.IsEmptyLeaf)
				{
					mathEditor.Visibility = ViewStates.Gone;
					textView.Text = GetString(Resource.String.popup_invalid_expression_empty);
				}
				else if (!mathTree.IsFilled)
				{
					textView.Text = GetString(Resource.String.popup_invalid_expression_nonfiiled);
				}
				else if (!string.IsNullOrEmpty(message))
				{
					textView.Text = message;
				}
				else
				{
					textView.Text = $"{GetString(Resource.String.popup_invalid_expression_unknown)} {GetString(Resource.String.popup_invalid_expression_help)}";
				}
				builder.SetView(view);
				builder.SetCancelable(true)
					.SetPositiveButton(Resource.String.popup_close_btn, new EventHandler<DialogClickEventArgs>(delegate
					{

					}));

				if (IsFinishing) return;
				builder.Create().Show();
			}
			catch (Exception e)
			{
				Analytics.OnException("Unable to show Input Validation popup in Main activity.", e);
				throw;
			}
		}

		/// <summary>
		/// Button submitting the current input, same as the Enter key
		/// </summary>
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			OnKeyPressed(Keycode.Enter);
		}

		/// <summary>
		/// Receives results from examples request and user setting activity
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			// Request code 0 carries an example, which is submitted only if the solver is still
			// active. An early return skips the base call whenever a non-empty example arrives.
			if (requestCode == 0 && resultCode == Result.Ok)
			{
				var example = data.GetStringExtra("MathProblemExample");
				if (!string.IsNullOrEmpty(example))
				{
					if (_solverUiBuilder.Activated)
                    {
						_solverUiBuilder.SubmitExample(example);
					}
					return;
				}
			}

			// Returning from user settings with avatar bytes updates the cached mini avatar and
			// the header image. Any other result falls through to the base implementation.
			if (requestCode == UserSettingCode && resultCode == Result.Ok)
			{
				var avatar = data.GetByteArrayExtra("UserAvatar");
				if (avatar != null)
				{
					Global.CurrentUser.AvatarMini = avatar;
					SetAvatar(Global.CurrentUser.AvatarMini);
					return;
				}
			}
			
			base.OnActivityResult(requestCode, resultCode, data);
		}

		#region IMathChatListener Members

		/// <summary>
		/// These are IMathChatListener callbacks. Expand and tap go to the solver builder, a tap
		/// with a request id opens feedback, and OnSolved may ask for a rating.
		/// </summary>
		public void OnExpand(ChatMessage chatMessage)
		{
			_solverUiBuilder.OnExpand(chatMessage);
		}

		public void OnTap(ChatMessage chatMessage)
		{
			_solverUiBuilder.OnTap(chatMessage);
		}

		public void OnTap(ChatMessage chatMessage, string requestId)
		{
			SendFeedback(requestId);
		}

		public void OnSolved()
		{
			ShowRateAppPopup();
		}

		#endregion

		/// <summary>
		/// Null or empty bytes produce an image drawn from the username in the default profile
		/// color; anything else is decoded as a bitmap. Errors are logged and never rethrown. It
		/// relies on _avatarImageView, which is set only for signed-in users.
		/// </summary>
		private void SetAvatar(byte[] avatar)
		{
			try
			{
				Bitmap img;
				if (avatar == null || !avatar.Any())
				{
					var color = ContextCompat.GetColor(this, Resource.Color.profileDefaultImageColor);
					img = ProfileImageDrawing.GetProfileImage(Global.CurrentUser.Username, new Android.Graphics.Color(color), Resources);
				}
				else
				{
					img = BitmapFactory.DecodeByteArray(avatar, 0, avatar.Length);
				}

				_avatarImageView.SetImageBitmap(img);
			}
			catch (Exception e)
			{
				Analytics.OnException("An error has occurred displaying account avatar.", e);
			}
		}

		/// <summary>
		/// Runs on the timer's thread; LoadUserChatInfoAsync moves its menu changes onto the UI
		/// thread itself.
		/// </summary>
		private void ChatTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			LoadUserChatInfoAsync();
		}

		/// <summary>
		/// The continuation runs whether the load succeeds, faults or is cancelled, and it reads
		/// the cache either way. After a failure or with no chats, only the title is reset.
		/// Otherwise the item is made visible and the summed unread count is appended; for example,
		/// counts 2 and 3 give the menu_inbox text followed by " (5)". So the item appears only
		/// after a load returns at least one chat.
		/// </summary>
		public async void LoadUserChatInfoAsync()
		{
			await Chat.LoadDataAsync().ContinueWith(e =>
			{
				lock (_lockObject)
				{
					var item = _navigationView.Menu.FindItem(Resource.Id.nav_inbox);
					if (item == null) return;

					var userChatInfos = Chat.UserChatInfoCache.ToList();
					if (e.IsFaulted || e.IsCanceled || !userChatInfos.Any())
					{
						RunOnUiThread(() =>
						{
							item.SetTitle(Resource.String.menu_inbox);
						});
					}
					else
					{
						RunOnUiThread(() =>
						{
							var count = userChatInfos.Sum(c => c.UnreadCount);
							item.SetVisible(true);
							item.SetTitle(count > 0 ? $"{GetString(Resource.String.menu_inbox)} ({count})" : GetString(Resource.String.menu_inbox));
						});
					}
				}
			});
		}
		#endregion
	}
}
