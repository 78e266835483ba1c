// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res, Android.OS, Android.Util,
// Android.Preferences and Android.Net types: plain CLR state (intents, preferences in a file, fixed display metrics).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";

		/// <summary>The app's package id; the host may set it from the manifest.</summary>
		public static string DefaultPackageName = "ru.daldenex.mathpad";

		/// <summary>The app's data folder (preferences, account store); settable, default a folder under the temp dir.</summary>
		public static string DataDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mathpad-android-data");

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			var dir = new Java.IO.File(System.IO.Path.Combine(DataDirectory, "files", type ?? ""));
			dir.Mkdirs();
			return dir;
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService:
					return new Android.Views.LayoutInflater(this);
				case ConnectivityService:
					return new ConnectivityManager();
				case InputMethodService:
					return new Android.Views.InputMethods.InputMethodManager();
				case NotificationService:
					return new Android.App.NotificationManager();
			}
			return null;
		}

		/// <summary>
		/// This stub treats every permission as granted, whereas Android answers Denied for a
		/// dangerous permission that the user has not granted.
		/// </summary>
		public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

		public virtual void SendBroadcast(Intent intent)
		{
			// The intent is only added to AndroidHost.Broadcasts for the host to inspect, whereas
			// Android delivers it to matching registered receivers.
			AndroidHost.Broadcasts.Add(intent);
		}

		public virtual void StartActivity(Intent intent)
		{
			AndroidHost.StartActivity(this, intent, null);
		}

		public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName };
		public virtual AssetManager Assets { get; } = new AssetManager();
		public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
		public virtual PackageManager PackageManager => new DefaultPackageManager();
		/// <summary>
		/// Every context here shares Resources.System, whose lookups go through the AndroidHost
		/// hooks. On Android, Resources.System holds only system resources, and a context returns
		/// its app's own resources.
		/// </summary>
		public virtual Resources Resources => Resources.System;
		public virtual string PackageName => DefaultPackageName;
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper()
		{
		}

		public ContextWrapper(Context @base)
		{
			BaseContext = @base;
		}

		public Context BaseContext { get; }
	}

	public abstract class ContentProvider : Java.Lang.Object
	{
	}

	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>Opens the file a content or file Uri names (the host answers picked files with file paths).</summary>
		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.LocalPath);
	}

	[Flags]
	public enum ActivityFlags
	{
		NewDocument = 524288,
		ClearTask = 32768,
		ClearTop = 67108864,
		MultipleTask = 134217728,
		NewTask = 268435456,
		NoHistory = 1073741824,
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	public interface IDialogInterface : IJavaObject
	{
		void Cancel();
		void Dismiss();
	}

	public interface ISharedPreferences : IJavaObject
	{
		ISharedPreferencesEditor Edit();
		string GetString(string key, string defValue);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
		void Apply();
	}

	/// <summary>Preferences kept as "key=value" lines (escaped) in a file under Context.DataDirectory.</summary>
	internal class FileSharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string _file;

		internal FileSharedPreferences(string file)
		{
			_file = file;
		}

		internal Dictionary<string, string> Load()
		{
			var values = new Dictionary<string, string>();
			if (File.Exists(_file))
			{
				foreach (var line in File.ReadAllLines(_file))
				{
					var i = line.IndexOf('=');
					if (i > 0)
					{
						values[System.Uri.UnescapeDataString(line.Substring(0, i))] = System.Uri.UnescapeDataString(line.Substring(i + 1));
					}
				}
			}
			return values;
		}

		internal void Store(Dictionary<string, string> values)
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_file));
			File.WriteAllLines(_file, values.Select(p => System.Uri.EscapeDataString(p.Key) + "=" + System.Uri.EscapeDataString(p.Value)));
		}

		public ISharedPreferencesEditor Edit() => new Editor(this);

		public string GetString(string key, string defValue) => Load().TryGetValue(key, out var value) ? value : defValue;

		class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly FileSharedPreferences _owner;
			readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

			public Editor(FileSharedPreferences owner)
			{
				_owner = owner;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				_changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor Remove(string key)
			{
				_changes[key] = null;
				return this;
			}

			public bool Commit()
			{
				var values = _owner.Load();
				foreach (var change in _changes)
				{
					if (change.Value == null)
					{
						values.Remove(change.Key);
					}
					else
					{
						values[change.Key] = change.Value;
					}
				}
				_owner.Store(values);
				return true;
			}

			public void Apply()
			{
				// Here Apply writes the file synchronously through Commit, whereas Android updates
				// memory at once and writes to disk in the background.
				Commit();
			}
		}
	}

	public class Intent : Java.Lang.Object, Android.OS.IParcelable
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent()
		{
		}

		public Intent(Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		/// <summary>The activity or service class an explicit intent names.</summary>
		public Type ComponentType { get; set; }
		public string Action { get; set; }
		public virtual Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras[ExtraIntent] = target;
			chooser.Extras[ExtraTitle] = title;
			return chooser;
		}

		public virtual Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public virtual Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public virtual Intent PutExtra(string name, Android.OS.IParcelable value)
		{
			Extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, byte[] value)
		{
			Extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, int value)
		{
			Extras[name] = value;
			return this;
		}

		public virtual Intent PutExtra(string name, string value)
		{
			Extras[name] = value;
			return this;
		}

		public virtual Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public virtual Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public virtual Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public virtual byte[] GetByteArrayExtra(string name) => Extras.TryGetValue(name, out var value) ? value as byte[] : null;
		public virtual string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;
	}
}

namespace Android.Content.PM
{
	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	[Flags]
	public enum PackageInfoFlags
	{
		MatchDefaultOnly = 65536,
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	public class ResolveInfo : Java.Lang.Object
	{
	}

	public abstract class PackageManager : Java.Lang.Object
	{
		public abstract IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags);
		public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
	}

	/// <summary>Answers for the one app installed: its own package, version AndroidHost.VersionName.</summary>
	internal class DefaultPackageManager : PackageManager
	{
		/// <summary>Every intent is answered by the device (one handler).</summary>
		public override IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo> { new ResolveInfo() };

		/// <summary>
		/// Here any package name gets a PackageInfo with VersionCode 0, whereas Android throws
		/// PackageManager.NameNotFoundException for a package that is not installed.
		/// </summary>
		public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName };
	}
}

namespace Android.Content.Res
{
	public sealed class AssetManager : Java.Lang.Object
	{
	}

	public class Resources : Java.Lang.Object
	{
		public static Resources System { get; } = new Resources();

		/// <summary>
		/// These metrics are fixed (density 2, 320 dpi, 720 by 1280 px), whereas Android reports
		/// the device's own screen.
		/// </summary>
		public virtual DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
		{
			Density = 2f,
			ScaledDensity = 2f,
			DensityDpi = DisplayMetricsDensity.Xhigh,
			WidthPixels = 720,
			HeightPixels = 1280,
		};

		/// <summary>
		/// With no DimensionLookup hook set this gives 0, and GetString and GetColor below give ""
		/// and 0. Android throws Resources.NotFoundException for an unknown id.
		/// </summary>
		public virtual float GetDimension(int id) => AndroidHost.DimensionLookup?.Invoke(id) ?? 0f;
		public virtual int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
		public virtual string GetString(int id) => AndroidHost.StringLookup?.Invoke(id) ?? "";
		public virtual int GetColor(int id) => AndroidHost.ColorLookup?.Invoke(id) ?? 0;
	}
}

namespace Android.Util
{
	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		High = 240,
		Xhigh = 320,
		Xxhigh = 480,
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public DisplayMetricsDensity DensityDpi { get; set; }
		public float Density { get; set; }
		public float ScaledDensity { get; set; }
		public int HeightPixels { get; set; }
		public int WidthPixels { get; set; }
	}

	public interface IAttributeSet : IJavaObject
	{
	}

	public sealed class Log : Java.Lang.Object
	{
		/// <summary>Debug messages go nowhere unless the host sets a writer.</summary>
		public static TextWriter Writer;

		public static int Debug(string tag, string msg)
		{
			// This returns 0, whereas Android's Log.d returns the number of bytes written.
			Writer?.WriteLine("D/" + tag + ": " + msg);
			return 0;
		}
	}
}

namespace Android.OS
{
	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.N;
		}
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
	}

	public interface IParcelable : IJavaObject
	{
	}

	public interface IBinder : IJavaObject
	{
	}

	internal class Binder : Java.Lang.Object, IBinder
	{
	}

	public sealed class Bundle : Java.Lang.Object
	{
		public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

		public void PutString(string key, string value)
		{
			Values[key] = value;
		}

		public string GetString(string key) => Values.TryGetValue(key, out var value) ? value as string : null;
	}

	public static class Environment
	{
		public static string DirectoryPictures { get; } = "Pictures";
	}

	public class Handler : Java.Lang.Object
	{
		public Handler()
		{
		}

		public bool Post(Action action)
		{
			AndroidHost.Post(action, 0, this);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			AndroidHost.Post(action, delayMillis, this);
			return true;
		}

		/// <summary>
		/// The token is ignored and all of this handler's callbacks are removed, whereas Android
		/// removes only those posted with that token unless the token is null.
		/// </summary>
		public void RemoveCallbacksAndMessages(Java.Lang.Object token)
		{
			AndroidHost.RemoveCallbacks(this);
		}
	}
}

namespace Android.Preferences
{
	using Android.Content;

	public class PreferenceManager : Java.Lang.Object
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return new FileSharedPreferences(System.IO.Path.Combine(Context.DataDirectory, "shared_prefs", context.PackageName + "_preferences.txt"));
		}
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		public static Uri Parse(string uriString) => new StringUri(uriString);

		public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);

		/// <summary>The file path of a file: Uri or of a content: Uri from FileProvider (its path is the file's), else the text itself.</summary>
		public string LocalPath
		{
			get
			{
				var text = ToString();
				if (text.StartsWith("content:", StringComparison.Ordinal))
				{
					return System.Uri.UnescapeDataString(new System.Uri(text).AbsolutePath);
				}
				return text.StartsWith("file:", StringComparison.Ordinal) ? new System.Uri(text).LocalPath : text;
			}
		}

		public virtual string Scheme
		{
			get
			{
				var text = ToString();
				var i = text.IndexOf(':');
				return i > 0 ? text.Substring(0, i) : null;
			}
		}

		sealed class StringUri : Uri
		{
			readonly string _text;

			public StringUri(string text)
			{
				_text = text;
			}

			public override string ToString() => _text;
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public virtual bool IsConnected { get; set; } = true;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		/// <summary>The device is online unless the host says otherwise.</summary>
		public static bool Online = true;

		public virtual NetworkInfo ActiveNetworkInfo => Online ? new NetworkInfo() : null;
	}
}

namespace Android.Net.Http
{
	public class SslError : Java.Lang.Object
	{
	}
}
