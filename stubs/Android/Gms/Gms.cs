// Stand-in for Xamarin.GooglePlayServices Ads and Basement: ads that "load" at once, Play Services always available.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
	public abstract class AdListener : Java.Lang.Object
	{
		protected AdListener()
		{
		}

		public virtual void OnAdLoaded()
		{
		}
	}

	public sealed class AdRequest : Java.Lang.Object
	{
		AdRequest()
		{
		}

		public sealed class Builder : Java.Lang.Object
		{
			public Builder()
			{
			}

			public AdRequest Build() => new AdRequest();
		}
	}

	public abstract class BaseAdView : ViewGroup
	{
		protected BaseAdView(Context context) : base(context)
		{
		}

		protected BaseAdView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		/// <summary>The ad loads at once; as on a phone, the listener set by then hears OnAdLoaded from the UI thread's queue.</summary>
		public virtual void LoadAd(AdRequest adRequest)
		{
			IsLoaded = true;
			Android.Runtime.AndroidHost.Post(() => AdListener?.OnAdLoaded());
		}

		/// <summary>Placeholder: no ad state to release.</summary>
		public virtual void Destroy()
		{
		}
	}

	public sealed class AdView : BaseAdView
	{
		public AdView(Context context) : base(context)
		{
		}

		public AdView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class MobileAds : Java.Lang.Object
	{
		public static string ApplicationCode { get; private set; }

		public static void Initialize(Context context, string applicationCode)
		{
			ApplicationCode = applicationCode;
		}
	}
}

namespace Android.Gms.Common
{
	public sealed class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		/// <summary>Play Services are there unless the host says otherwise.</summary>
		public static bool Available = true;

		public virtual int IsGooglePlayServicesAvailable(Context context) => Available ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
	}
}
