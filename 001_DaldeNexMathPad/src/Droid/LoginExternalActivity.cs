/*
 * Runs the external provider's sign-in page in a web view and routes the user once the page
 * reports a result. The URL comes from formatting Consts.EduExternalLogin with the PROVIDER extra.
 * An AuthWebViewClient receives two callbacks plus this activity, whose Start and Stop show and
 * hide the progress bar. If the user is not registered yet, the first callback opens
 * LoginAssociateExternalActivity with the name, email, provider and context. If the user is
 * registered, it saves the login, calls Global.OnLoggedIn and opens MainActivity. The second
 * callback only hides the web view.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace DaldeNex.MathPad.Droid
{
    [Activity(Label = "MathStudio", Theme = "@style/Theme.Splash", Icon = "@drawable/icon")]
    class LoginExternalActivity : AppCompatActivity, IProgress
    {
        /// <summary>
        /// Xamarin.Auth
        /// </summary>
        private CredentialStore _credentialStore;

        /// <summary>
        /// Changed only by Start and Stop.
        /// </summary>
        private ProgressBar _progressBar;

        /// <summary>
        /// Taken from the CONTEXT extra and passed on to whichever activity comes next, but only
        /// when it is non-empty.
        /// </summary>
        private string _context;

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            SupportActionBar?.Hide();

            base.OnCreate(bundle);

            // Create your application here

            SetContentView(Resource.Layout.ActivityLoginExternal);

            _credentialStore = new CredentialStore(ApplicationInfo.PackageName);

            _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBarLogin);
            _context = Intent.GetStringExtra("CONTEXT");
            // The provider is read once here and captured by the callbacks below, which pass it on
            // or save it.
            var provider = Intent.GetStringExtra("PROVIDER");

            var localWebView = FindViewById<WebView>(Resource.Id.webViewLoginExternal);

            localWebView.Settings.JavaScriptEnabled = true;
            localWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            // The first callback takes the user the page returned. The activity passes itself as
            // the third argument, so the client can drive the progress bar.
            localWebView.SetWebViewClient(new AuthWebViewClient(
                user =>
                {
                    // The web view is hidden first, so the page is not left showing while the next
                    // screen starts.
                    localWebView.Visibility = ViewStates.Gone;
                    if (!user.HasRegistered)
                    {
                        try
                        {
                            // ClearTask with NewTask starts the association screen as the root of
                            // a new task.
                            var intent = new Intent(this, typeof(LoginAssociateExternalActivity));
                            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                            if (!string.IsNullOrEmpty(_context))
                            {
                                intent.PutExtra("CONTEXT", _context);
                            }
                            intent.PutExtra("USERNAME", user.Username);
                            intent.PutExtra("USER_EMAIL", user.Email);
                            intent.PutExtra("PROVIDER", provider);
                            StartActivity(intent);
                        }
                        catch (Exception ex)
                        {
                            Analytics.OnException($"Unable to start activity \"{typeof(LoginAssociateExternalActivity).Name}\"", ex);
                            throw;
                        }
                    }
                    else
                    {
                        // The login is saved before Global.OnLoggedIn and before MainActivity
                        // opens.
                        _credentialStore.SaveExternalLogin(user.Username, provider);
                        Global.OnLoggedIn();

                        try
                        {
                            var intent = new Intent(this, typeof(MainActivity));
                            if (!string.IsNullOrEmpty(_context))
                            {
                                intent.PutExtra("CONTEXT", _context);
                            }
                            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                            StartActivity(intent);
                        }
                        catch (Exception ex)
                        {
                            Analytics.OnException($"Unable to start activity \"{typeof(MainActivity).Name}\"", ex);
                            throw;
                        }
                    }
                    // This runs after either branch. If StartActivity throws, the rethrow skips it
                    // and the activity stays open.
                    Finish();
                },
                () =>
                {
                    // No navigation happens here, so the activity stays open with its web view
                    // hidden.
                    localWebView.Visibility = ViewStates.Gone;
                }, this));

            // The provider fills the placeholders in Consts.EduExternalLogin. A missing PROVIDER
            // extra is null, which string.Format writes as an empty string.
            var url = string.Format(Consts.EduExternalLogin, provider);
            localWebView.LoadUrl(url);
        }

        /// <summary>
        /// IProgress implementation
        /// </summary>
        public void Start()
        {
            // Shows the bar in indeterminate mode, since no progress amount is known.
            _progressBar.Visibility = ViewStates.Visible;
            _progressBar.Indeterminate = true;
        }

        /// <summary>
        /// IProgress implementation
        /// </summary>
        public void Stop()
        {
            // Invisible rather than Gone, so the bar keeps its space in the layout.
            _progressBar.Visibility = ViewStates.Invisible;
            _progressBar.Indeterminate = false;
        }
    }
}
