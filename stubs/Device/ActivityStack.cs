// Stand-in for the phone: the activity manager. It starts the activities the app asks for, runs their lifecycle, keeps
// the back stack (NoHistory, ClearTop, NewTask with ClearTask), hands results back, and records intents for other apps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Device
{
	sealed class ActivityStack
	{
		sealed class Record
		{
			public Activity Activity;
			public Activity Caller;
			public int? RequestCode;
			public bool NoHistory;
			public bool Resumed;
			public bool Stopped;
		}

		readonly List<Record> _stack = new List<Record>();

		/// <summary>Intents for other apps since the last screen ("VIEW market://...").</summary>
		public readonly List<string> Opened = new List<string>();

		/// <summary>Every activity started, finished or not (their timers end with the app's process).</summary>
		public readonly List<Activity> Created = new List<Activity>();

		/// <summary>A gallery or camera intent waiting for `pick FILE`.</summary>
		public AndroidHost.StartedActivity PendingPick;

		public ActivityStack()
		{
			// As on a phone, a start or finish takes effect after the current callback returns.
			AndroidHost.ActivityStarter = started => AndroidHost.Post(() => Start(started), 0, this);
			AndroidHost.ActivityFinisher = activity => AndroidHost.Post(() => Remove(activity), 0, this);
		}

		public Activity Top => _stack.LastOrDefault()?.Activity;

		public void Start(AndroidHost.StartedActivity started)
		{
			var intent = started.Intent;
			var type = intent.ComponentType;
			if (type == null || !typeof(Activity).IsAssignableFrom(type))
			{
				OpenElsewhere(started);
				return;
			}
			var cleared = new List<Record>();
			if (intent.Flags.HasFlag(ActivityFlags.NewTask) && intent.Flags.HasFlag(ActivityFlags.ClearTask))
			{
				cleared.AddRange(_stack);
			}
			else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
			{
				var existing = _stack.FindIndex(r => r.Activity.GetType() == type);
				if (existing >= 0)
				{
					cleared.AddRange(_stack.Skip(existing));
				}
			}
			var previous = _stack.LastOrDefault();
			if (previous != null && previous.Resumed)
			{
				previous.Activity.PerformPause();
				previous.Resumed = false;
			}
			var attribute = type.GetCustomAttribute<ActivityAttribute>();
			var activity = (Activity)Activator.CreateInstance(type);
			Created.Add(activity);
			activity.Intent = intent;
			var record = new Record
			{
				Activity = activity,
				Caller = started.RequestCode != null ? started.From as Activity : null,
				RequestCode = started.RequestCode,
				NoHistory = attribute?.NoHistory == true || intent.Flags.HasFlag(ActivityFlags.NoHistory),
			};
			_stack.Add(record);
			foreach (var old in cleared)
			{
				_stack.Remove(old);
			}
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			record.Resumed = true;
			foreach (var old in cleared)
			{
				Destroy(old);
			}
			if (previous != null && _stack.Contains(previous))
			{
				previous.Activity.PerformStop();
				previous.Stopped = true;
				if (previous.NoHistory)
				{
					previous.Activity.Finish();
				}
			}
		}

		/// <summary>A finished activity leaves the stack; the caller gets its result; the one below comes back.</summary>
		void Remove(Activity activity)
		{
			var record = _stack.Find(r => r.Activity == activity);
			if (record == null)
			{
				return;
			}
			var wasTop = record == _stack.Last();
			if (record.Resumed)
			{
				activity.PerformPause();
				record.Resumed = false;
			}
			_stack.Remove(record);
			if (record.Caller != null && _stack.Exists(r => r.Activity == record.Caller))
			{
				record.Caller.PerformActivityResult(record.RequestCode.Value, activity.ResultCode, activity.ResultData);
			}
			var next = _stack.LastOrDefault();
			if (wasTop && next != null && !next.Resumed)
			{
				if (next.Stopped)
				{
					next.Activity.PerformStart();
					next.Stopped = false;
				}
				next.Activity.PerformResume();
				next.Resumed = true;
			}
			Destroy(record);
		}

		void Destroy(Record record)
		{
			if (record.Resumed)
			{
				record.Activity.PerformPause();
				record.Resumed = false;
			}
			if (!record.Stopped)
			{
				record.Activity.PerformStop();
				record.Stopped = true;
			}
			record.Activity.PerformDestroy();
		}

		/// <summary>An intent no activity of the app handles: another app's (browser, store, share, gallery, camera).</summary>
		void OpenElsewhere(AndroidHost.StartedActivity started)
		{
			var intent = started.Intent;
			var chooser = "";
			if (intent.Action == Intent.ActionChooser && intent.Extras.TryGetValue(Intent.ExtraIntent, out var target) && target is Intent inner)
			{
				chooser = "chooser \"" + intent.Extras[Intent.ExtraTitle] + "\": ";
				intent = inner;
			}
			var action = intent.Action ?? "";
			var text = chooser + action.Substring(action.LastIndexOf('.') + 1);
			if (intent.Data != null)
			{
				text += " " + intent.Data;
			}
			if (intent.Type != null)
			{
				text += " " + intent.Type;
			}
			foreach (var extra in intent.Extras)
			{
				if (extra.Value is string value)
				{
					text += " " + extra.Key.Substring(extra.Key.LastIndexOf('.') + 1) + "=" + value;
				}
			}
			Opened.Add(text);
			if (started.RequestCode != null && (action == Intent.ActionGetContent || action.EndsWith("IMAGE_CAPTURE", StringComparison.Ordinal)))
			{
				PendingPick = started;
			}
		}
	}
}
