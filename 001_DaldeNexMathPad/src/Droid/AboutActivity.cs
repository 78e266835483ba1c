/*
 * Shows an about screen: a toolbar whose up arrow closes the activity, the product name followed
 * by the installed version name, and three text views whose links respond to taps.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Widget;
using Android.Graphics;
using Android.Views;

namespace DaldeNex.MathPad.Droid
{
	[Activity (Label = "MathStudio", Icon="@drawable/icon", NoHistory = true)]
	public class AboutActivity : AppCompatActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.About);

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowHomeEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			SetTitle(Resource.String.About);

			// Flags 0 requests no extra package details; only the version name of this app's own
			// package is read.
			PackageInfo packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
			string version = packageInfo.VersionName;

			FindViewById<TextView>(Resource.Id.textView2).Text = String.Format("{0} {1}", GetString(Resource.String.ProductName), version);
			// LinkMovementMethod makes links inside these texts clickable rather than only styled.
			FindViewById<TextView>(Resource.Id.textView3).MovementMethod = new Android.Text.Method.LinkMovementMethod();
			FindViewById<TextView>(Resource.Id.textView4).MovementMethod = new Android.Text.Method.LinkMovementMethod();
			FindViewById<TextView>(Resource.Id.textView5).MovementMethod = new Android.Text.Method.LinkMovementMethod();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var itemId = item.ItemId;
			// The toolbar's up arrow arrives as Android.Resource.Id.Home; returning true after
			// finishing keeps the base class from handling it too.
			if (itemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
