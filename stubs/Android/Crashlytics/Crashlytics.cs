// Stand-in for Xamarin.Android.Crashlytics and Xamarin.Android.Fabric: logged exceptions are written to stderr.
using System;
using Android.Content;

namespace IO.Fabric.Sdk.Android
{
	public abstract class Kit : Java.Lang.Object
	{
	}

	public class Fabric : Java.Lang.Object
	{
		static Fabric _instance;

		/// <summary>
		/// Context and kits are ignored, whereas the real Fabric.With initializes the kits it is
		/// given.
		/// </summary>
		public static Fabric With(Context context, params Kit[] kits) => _instance ?? (_instance = new Fabric());
	}
}

namespace Com.Crashlytics.Android.Core
{
	public class CrashlyticsCore : IO.Fabric.Sdk.Android.Kit
	{
		/// <summary>Messages logged for the next crash report.</summary>
		public static System.Collections.Generic.List<string> LoggedMessages { get; } = new System.Collections.Generic.List<string>();

		public virtual void Log(string msg)
		{
			LoggedMessages.Add(msg);
		}

		public virtual void LogException(Java.Lang.Throwable throwable)
		{
			// Printed to stderr here, whereas Crashlytics records it as a non-fatal report for
			// upload.
			Console.Error.WriteLine("Crashlytics: " + (throwable.InnerException ?? throwable));
		}
	}
}

namespace Com.Crashlytics.Android
{
	using Com.Crashlytics.Android.Core;

	public class Crashlytics : IO.Fabric.Sdk.Android.Kit
	{
		public Crashlytics()
		{
			Instance = this;
		}

		public static Crashlytics Instance { get; private set; }
		public static string UserIdentifier { get; private set; }
		public static string UserName { get; private set; }

		public CrashlyticsCore Core { get; } = new CrashlyticsCore();

		public static void SetUserIdentifier(string identifier)
		{
			UserIdentifier = identifier;
		}

		public static void SetUserName(string name)
		{
			UserName = name;
		}
	}
}
