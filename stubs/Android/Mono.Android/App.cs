// Stand-in for Mono.Android's Android.App types (Activity, Application, dialogs, notifications, services, the
// manifest attributes), Android.Animation, and the Android.Manifest / Android.Resource constants.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		UpdateCurrent = 134217728,
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0,
		Horizontal = 1,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	public class Application : ContextWrapper
	{
		/// <summary>The one application context of the process.</summary>
		public static Context Context { get; } = new Application();
	}

	public abstract class Service : ContextWrapper
	{
	}

	public class Activity : ContextThemeWrapper
	{
		readonly FrameLayout _decor;
		LayoutInflater _layoutInflater;

		public Activity()
		{
			_decor = new FrameLayout(this);
		}

		public virtual Intent Intent { get; set; } = new Intent();
		public Application Application => (Application)Application.Context;
		public bool IsFinishing { get; private set; }
		public string Title { get; set; }
		public virtual LayoutInflater LayoutInflater => _layoutInflater ?? (_layoutInflater = new LayoutInflater(this));

		/// <summary>The root of the activity's view tree (what SetContentView put in).</summary>
		public ViewGroup DecorView => _decor;

		/// <summary>The layout id given to SetContentView (0 when a view was set).</summary>
		public int ContentLayoutId { get; private set; }

		/// <summary>What SetResult set; the host hands it to the caller's OnActivityResult on Finish.</summary>
		public Result ResultCode { get; private set; } = Result.Canceled;
		public Intent ResultData { get; private set; }

		public bool TitleFeatureRemoved { get; private set; }
		public string[] RequestedPermissions { get; private set; }

		public virtual View CurrentFocus => _decor.FindFocus();

		public override Java.Lang.Object GetSystemService(string name)
		{
			return name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);
		}

		// ---- lifecycle: protected as in Android; the host calls the Perform* methods.

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		/// <summary>
		/// Back calls OnBackPressed on key down here, whereas Android tracks the press on key down
		/// and calls OnBackPressed on key up.
		/// </summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
		public void PerformStart() => OnStart();
		public void PerformResume() => OnResume();
		public void PerformPause() => OnPause();
		public void PerformStop() => OnStop();
		public void PerformDestroy() => OnDestroy();
		public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

		// ---- content

		/// <summary>Placeholder until the layout XML reader exists: stores the id and asks AndroidHost.LayoutInflaterHook.</summary>
		public virtual void SetContentView(int layoutResID)
		{
			ContentLayoutId = layoutResID;
			_decor.RemoveAllViews();
			var view = AndroidHost.LayoutInflaterHook?.Invoke(this, layoutResID, _decor);
			if (view != null)
			{
				_decor.AddView(view);
			}
		}

		public virtual void SetContentView(View view)
		{
			ContentLayoutId = 0;
			_decor.RemoveAllViews();
			_decor.AddView(view);
		}

		public View FindViewById(int id) => _decor.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => _decor.FindViewById<T>(id);

		/// <summary>
		/// This always returns true and only remembers whether NoTitle was asked for, whereas
		/// Android reports whether the feature is supported and throws once content is set.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			TitleFeatureRemoved = featureId == WindowFeatures.NoTitle;
			return true;
		}

		public void SetTitle(int titleId)
		{
			Title = GetString(titleId);
		}

		// ---- navigation

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			AndroidHost.StartActivity(this, intent, requestCode);
		}

		public void SetResult(Result resultCode)
		{
			ResultCode = resultCode;
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		/// <summary>
		/// No lifecycle method runs here; OnPause, OnStop and OnDestroy follow only if the host
		/// behind ActivityFinisher calls them, whereas Android runs them itself.
		/// </summary>
		public virtual void Finish()
		{
			if (IsFinishing)
			{
				return;
			}
			IsFinishing = true;
			AndroidHost.ActivityFinisher?.Invoke(this);
		}

		/// <summary>
		/// Only this activity finishes, whereas Android also finishes the activities below it in
		/// the task that share its affinity.
		/// </summary>
		public virtual void FinishAffinity()
		{
			Finish();
		}

		/// <summary>
		/// The answer is fixed at false, whereas Android returns true after the user has turned the
		/// permission down without asking not to be asked again.
		/// </summary>
		public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;

		/// <summary>
		/// The permissions are only recorded: no system dialog appears and no permission result
		/// callback follows, as it would on Android.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			RequestedPermissions = permissions;
		}

		/// <summary>Runs at once on the UI thread (AndroidHost.UiThread), else queues for the host to pump.</summary>
		public void RunOnUiThread(Action action)
		{
			if (AndroidHost.UiThread == Thread.CurrentThread)
			{
				action();
				return;
			}
			AndroidHost.Post(action, 0, this);
		}
	}

	/// <summary>A dialog keeps what a device would show (title, message, view, buttons); the host shows and presses it.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;

		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string DialogTitle { get; set; }
		public string Message { get; set; }
		public View View { get; set; }

		/// <summary>Button texts and handlers by ButtonPositive/Negative/Neutral.</summary>
		public Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons { get; } =
			new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

		public virtual void Show()
		{
			IsShowing = true;
			if (!AndroidHost.ShownDialogs.Contains(this))
			{
				AndroidHost.ShownDialogs.Add(this);
			}
		}

		public virtual void Hide()
		{
			IsShowing = false;
		}

		public virtual void Dismiss()
		{
			IsShowing = false;
			AndroidHost.ShownDialogs.Remove(this);
		}

		/// <summary>
		/// This does the same as Dismiss here, whereas Android's Cancel also calls the dialog's
		/// cancel listener.
		/// </summary>
		public virtual void Cancel()
		{
			Dismiss();
		}

		public virtual void SetCancelable(bool flag)
		{
			Cancelable = flag;
		}

		/// <summary>Presses a button as the user does: the dialog closes, then the handler runs.</summary>
		public void ClickButton(int which)
		{
			Dismiss();
			if (Buttons.TryGetValue(which, out var button))
			{
				button.Value?.Invoke(this, new DialogClickEventArgs(which));
			}
		}
	}

	public class AlertDialog : Dialog
	{
		public AlertDialog(Context context) : base(context)
		{
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;

			public Builder(Context context)
			{
				_dialog = new AlertDialog(context);
			}

			public virtual Builder SetTitle(int titleId)
			{
				_dialog.DialogTitle = _dialog.Context.GetString(titleId);
				return this;
			}

			public virtual Builder SetTitle(string title)
			{
				_dialog.DialogTitle = title;
				return this;
			}

			public virtual Builder SetMessage(int messageId)
			{
				_dialog.Message = _dialog.Context.GetString(messageId);
				return this;
			}

			public virtual Builder SetMessage(string message)
			{
				_dialog.Message = message;
				return this;
			}

			public virtual Builder SetView(View view)
			{
				_dialog.View = view;
				return this;
			}

			public virtual Builder SetCancelable(bool cancelable)
			{
				_dialog.SetCancelable(cancelable);
				return this;
			}

			public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonPositive, _dialog.Context.GetString(textId), handler);
			}

			public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonPositive, text, handler);
			}

			public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonNegative, _dialog.Context.GetString(textId), handler);
			}

			public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonNegative, text, handler);
			}

			public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonNeutral, _dialog.Context.GetString(textId), handler);
			}

			public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return SetButton(ButtonNeutral, text, handler);
			}

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.Buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
				return this;
			}

			/// <summary>
			/// The builder's one dialog is returned on every call, so later Set calls still change
			/// it, whereas Android's Create builds a new dialog each time.
			/// </summary>
			public virtual AlertDialog Create() => _dialog;

			public virtual AlertDialog Show()
			{
				_dialog.Show();
				return _dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
		}

		public virtual bool Indeterminate { get; set; }
		public ProgressDialogStyle ProgressStyle { get; private set; }

		public virtual void SetMessage(string message)
		{
			Message = message;
		}

		public virtual void SetProgressStyle(ProgressDialogStyle style)
		{
			ProgressStyle = style;
		}
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; private set; }
		public string Text { get; private set; }
		public int SmallIcon { get; private set; }
		public bool AutoCancel { get; private set; }
		public PendingIntent ContentIntent { get; private set; }
		internal int Id;

		public class Builder : Java.Lang.Object
		{
			readonly Notification _notification = new Notification();

			public Builder(Context context)
			{
			}

			public virtual Builder SetAutoCancel(bool autoCancel)
			{
				_notification.AutoCancel = autoCancel;
				return this;
			}

			public virtual Builder SetContentIntent(PendingIntent intent)
			{
				_notification.ContentIntent = intent;
				return this;
			}

			public virtual Builder SetContentText(string text)
			{
				_notification.Text = text;
				return this;
			}

			public virtual Builder SetContentTitle(string title)
			{
				_notification.Title = title;
				return this;
			}

			public virtual Builder SetSmallIcon(int icon)
			{
				_notification.SmallIcon = icon;
				return this;
			}

			public virtual Notification Build() => _notification;
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		public static NotificationManager FromContext(Context context) => new NotificationManager();

		public virtual void Notify(int id, Notification notification)
		{
			// A notification replaces the one shown under the same id.
			AndroidHost.Notifications.RemoveAll(n => n.Id == id);
			notification.Id = id;
			AndroidHost.Notifications.Add(notification);
		}
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		PendingIntent(Context context, int requestCode, Intent intent)
		{
			Context = context;
			RequestCode = requestCode;
			Intent = intent;
		}

		public Context Context { get; }
		public int RequestCode { get; }
		public Intent Intent { get; }

		/// <summary>
		/// Flags are ignored and each call gives a new object, whereas Android reuses a matching
		/// PendingIntent and, with UpdateCurrent, replaces its extras.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, requestCode, intent);
	}
}

namespace Android.Animation
{
	public interface ITimeInterpolator : IJavaObject
	{
		float GetInterpolation(float input);
	}

	public abstract class Animator : Java.Lang.Object
	{
		public event EventHandler AnimationEnd;
		public event EventHandler AnimationStart;

		public virtual long StartDelay { get; set; }
		public virtual long Duration { get; protected set; } = 300;
		public ITimeInterpolator Interpolator { get; private set; }

		public virtual void SetInterpolator(ITimeInterpolator value)
		{
			Interpolator = value;
		}

		public abstract Animator SetDuration(long duration);

		public virtual void Start()
		{
			AnimationStart?.Invoke(this, EventArgs.Empty);
		}

		protected void RaiseAnimationEnd()
		{
			AnimationEnd?.Invoke(this, EventArgs.Empty);
		}
	}

	public class ValueAnimator : Animator
	{
		public override Animator SetDuration(long duration)
		{
			Duration = duration;
			return this;
		}
	}

	public sealed class ObjectAnimator : ValueAnimator
	{
		/// <summary>
		/// Frames are 100 ms of the fake clock apart, whereas Android steps animations on each
		/// display frame.
		/// </summary>
		const long FrameMillis = 100;

		ObjectAnimator(Java.Lang.Object target, string propertyName, float[] values)
		{
			Target = target;
			PropertyName = propertyName;
			Values = values;
		}

		public Java.Lang.Object Target { get; }
		public string PropertyName { get; }
		public float[] Values { get; }

		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator(target, propertyName, values);

		/// <summary>
		/// There is no check on the value here, whereas Android throws for a negative duration.
		/// </summary>
		public override Animator SetDuration(long duration)
		{
			Duration = duration;
			return this;
		}

		/// <summary>Frames go onto the UI queue (AndroidHost), one each 100 ms of the fake clock after StartDelay; the last raises AnimationEnd.</summary>
		public override void Start()
		{
			base.Start();
			var frames = Math.Max(1, (int)(Duration / FrameMillis));
			for (int i = 0; i <= frames; i++)
			{
				var fraction = (float)i / frames;
				var last = i == frames;
				AndroidHost.Post(() =>
				{
					SetValue(ValueAt(Interpolator?.GetInterpolation(fraction) ?? fraction));
					if (last)
					{
						RaiseAnimationEnd();
					}
				}, StartDelay + i * FrameMillis, this);
			}
		}

		float ValueAt(float fraction)
		{
			if (Values.Length == 1)
			{
				// A single value runs from 0 here, whereas Android's ObjectAnimator starts from
				// the property's current value, read through its getter.
				return Values[0] * fraction;
			}
			var position = fraction * (Values.Length - 1);
			var index = Math.Min((int)position, Values.Length - 2);
			return Values[index] + (Values[index + 1] - Values[index]) * (position - index);
		}

		/// <summary>Calls the Java-visible setter: an [Export("setName")] method, else the property of that name.</summary>
		void SetValue(float value)
		{
			if (Target == null)
			{
				return;
			}
			var setterName = "set" + char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
			foreach (var method in Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var export = method.GetCustomAttribute<Java.Interop.ExportAttribute>();
				if (export != null && export.Name == setterName)
				{
					method.Invoke(Target, new object[] { value });
					return;
				}
			}
			var property = Target.GetType().GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
			property?.SetValue(Target, value);
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string Camera = "android.permission.CAMERA";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	public sealed class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
		}

		public static class Layout
		{
			public const int SimpleSpinnerDropDownItem = 17367049;
		}
	}
}

namespace Android.Annotation
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class TargetApiAttribute : Attribute
	{
		public int Value { get; set; }
	}
}

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
	}
}
