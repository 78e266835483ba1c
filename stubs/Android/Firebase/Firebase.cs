// Stand-in for Xamarin.Firebase (Common, Analytics, Iid, Messaging): a fixed messaging token, analytics events recorded.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase
{
	public class FirebaseApp : Java.Lang.Object
	{
		static FirebaseApp _instance;

		public static FirebaseApp InitializeApp(Context context) => _instance ?? (_instance = new FirebaseApp());
	}
}

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

		/// <summary>Every event logged, as (name, parameters).</summary>
		public static List<KeyValuePair<string, Bundle>> LoggedEvents { get; } = new List<KeyValuePair<string, Bundle>>();

		public static string UserId { get; private set; }

		public static FirebaseAnalytics GetInstance(Context context) => _instance;

		public void LogEvent(string name, Bundle @params)
		{
			// Events are only kept in memory here; they are never sent to Analytics as the real
			// LogEvent does.
			LoggedEvents.Add(new KeyValuePair<string, Bundle>(name, @params));
		}

		public void SetUserId(string id)
		{
			UserId = id;
		}
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		/// <summary>The messaging token of this device; the host may set another.</summary>
		public static string DeviceToken = "device-messaging-token";

		/// <summary>
		/// This is always DeviceToken here, whereas the real token is issued by the Firebase
		/// service and can be null until it is issued.
		/// </summary>
		public virtual string Token => DeviceToken;
	}

	public class FirebaseInstanceIdService : Service
	{
		public FirebaseInstanceIdService()
		{
		}

		public virtual void OnTokenRefresh()
		{
		}
	}
}

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		public FirebaseMessagingService()
		{
		}

		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}
	}

	public sealed class RemoteMessage : Java.Lang.Object
	{
		readonly Notification _notification;

		/// <summary>A message as the messaging service delivers it (the host's `push TEXT`).</summary>
		public RemoteMessage(string title, string body)
		{
			_notification = new Notification(title, body);
		}

		public Notification GetNotification() => _notification;

		public class Notification : Java.Lang.Object
		{
			public Notification(string title, string body)
			{
				Title = title;
				Body = body;
			}

			public virtual string Title { get; }
			public virtual string Body { get; }
		}
	}
}
