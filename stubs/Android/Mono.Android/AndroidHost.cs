// Stand-in for the Android system itself: the hooks where the device host (stubs/Device) plugs in what a phone does.
// Every member here is a simple working placeholder; the host behaviour task fills them in
// (layout inflation from XML, resources, keyboard XML, the UI-thread looper, activity lifecycle and back stack,
// dialogs, WebView fetching).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.Views;
using Android.Webkit;

namespace Android.Runtime
{
	public static partial class AndroidHost
	{
		// ---- UI thread: Handler.Post/PostDelayed, View.Post and Activity.RunOnUiThread queue here; a host pumps them.
		public class QueuedCallback
		{
			public Action Action;
			public long DueMillis;
			public object Owner;
		}

		/// <summary>The UI thread once the host sets it; RunOnUiThread runs inline there and queues from elsewhere.</summary>
		public static System.Threading.Thread UiThread;

		static readonly object _lock = new object();
		static readonly List<QueuedCallback> _uiQueue = new List<QueuedCallback>();
		static long _clockMillis;

		/// <summary>The fake UI clock in milliseconds; PostDelayed callbacks become due against it.</summary>
		public static long ClockMillis
		{
			get { lock (_lock) return _clockMillis; }
		}

		public static void Post(Action action, long delayMillis = 0, object owner = null)
		{
			lock (_lock)
			{
				_uiQueue.Add(new QueuedCallback { Action = action, DueMillis = _clockMillis + delayMillis, Owner = owner });
			}
			Wake.Set();
		}

		public static void RemoveCallbacks(object owner)
		{
			lock (_lock)
			{
				_uiQueue.RemoveAll(c => c.Owner == owner);
			}
		}

		/// <summary>Runs every callback that is due now (not those they post); returns how many ran.</summary>
		public static int PumpUiQueue()
		{
			List<QueuedCallback> due;
			lock (_lock)
			{
				due = _uiQueue.FindAll(c => c.DueMillis <= _clockMillis);
				_uiQueue.RemoveAll(c => c.DueMillis <= _clockMillis);
			}
			foreach (var c in due)
			{
				c.Action();
			}
			return due.Count;
		}

		/// <summary>Moves the fake clock forward and runs what became due.</summary>
		public static void AdvanceClock(long millis)
		{
			lock (_lock)
			{
				_clockMillis += millis;
			}
			PumpUiQueue();
		}

		// ---- Activities: StartActivity/StartActivityForResult record the intents; the host starts them.
		public class StartedActivity
		{
			public Context From;
			public Intent Intent;
			public int? RequestCode;
		}

		public static readonly List<StartedActivity> StartedActivities = new List<StartedActivity>();

		/// <summary>Set by the host to start activities itself; null keeps only the record above.</summary>
		public static Action<StartedActivity> ActivityStarter;

		/// <summary>Set by the host to be told of Finish (back stack handling).</summary>
		public static Action<Activity> ActivityFinisher;

		internal static void StartActivity(Context from, Intent intent, int? requestCode)
		{
			var started = new StartedActivity { From = from, Intent = intent, RequestCode = requestCode };
			StartedActivities.Add(started);
			ActivityStarter?.Invoke(started);
		}

		// ---- Layouts: SetContentView and LayoutInflater.Inflate ask this; null means "no layout reader yet".
		public static Func<Context, int, ViewGroup, View> LayoutInflaterHook;

		// ---- The app's version as the package manager reports it (the manifest's versionName).
		public static string VersionName = "1.0";

		// ---- Resources: strings, dimensions (in px), colours; unset hooks answer "" / 0.
		public static Func<int, string> StringLookup;
		public static Func<int, float> DimensionLookup;
		public static Func<int, int> ColorLookup;

		// ---- Keyboard XML: Keyboard(Context, xmlId) asks this for its keys.
		public static Func<Context, int, IList<Keyboard.Key>> KeyboardLoader;

		// ---- WebView.LoadUrl: the host fetches the page and calls the client's callbacks.
		public static Action<WebView, WebViewClient, string> WebViewLoader;

		// ---- Things the device shows: dialogs, toasts, notifications, snackbars, broadcasts.
		public static readonly List<Dialog> ShownDialogs = new List<Dialog>();
		public static readonly List<string> Toasts = new List<string>();
		public static readonly List<Notification> Notifications = new List<Notification>();
		public static readonly List<Intent> Broadcasts = new List<Intent>();
	}
}
