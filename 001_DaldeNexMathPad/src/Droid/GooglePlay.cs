using Android.App;
using Android.Content;
using Android.Net;
using Android.Gms.Common;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Provides methods for interacting with google play.
    /// </summary>
    internal static class GooglePlay
    {
        public static void GoToMarket(Activity activity)
        {
            Analytics.PostEvent(activity, Analytics.AppRate);
            // The market scheme opens the store app; when it cannot be resolved the catch falls
            // back to the web page.
            string marketUrl = "market://details?id=" + activity.PackageName;
            var uri = Uri.Parse(marketUrl);
            var goToMarket = new Intent(Intent.ActionView, uri);

            // To count with Play market backstack, After pressing back button,    
            // to taken back to our application, we need to add following flags to intent.  
            goToMarket.AddFlags(
                ActivityFlags.NoHistory | ActivityFlags.MultipleTask | ActivityFlags.NewDocument);
            try
            {
                activity.StartActivity(goToMarket);
            }
            catch (System.Exception e)
            {
                Analytics.OnException($"Unable to open google play store to rate the app. URI \"{marketUrl}\"", e);

                //There are no google play store, try to open it with regular browser
                try
                {
                    activity.StartActivity(
                        new Intent(Intent.ActionView,
                            Uri.Parse(
                                "http://play.google.com/store/apps/details?id=" + activity.PackageName)));
                }
                catch (System.Exception ex)
                {
                    Analytics.OnException("Unable to open google play store to rate the app.", ex);
                }
            }
        }

        public static bool TestIfGooglePlayServicesIsInstalled(Activity context)
        {
            int queryResult = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);

            // Any status other than Success, including one the user could resolve, counts as not
            // installed.
            if (queryResult == ConnectionResult.Success)
            {
                return true;
            }

            return false;
        }
    }
}
