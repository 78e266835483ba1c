/*
 * Runs the splash screen. OnCreate starts a path animation and a text fade-in, while OnStart
 * checks connectivity and whether an update is required, then tries an automatic login. Those two
 * independent paths set the shared flags _animationEnded and _loggedIn, and each calls
 * ShowNextScreenIfReady, so whichever finishes last moves on to MainActivity. Auto login tries a
 * stored username and password first, then a stored external provider through a WebView flow,
 * blocking a background thread until that flow reports back. A small abstract UiBuilder holding an
 * activation flag sits alongside.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Annotation;
using Android.Net;
using Android.Animation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Webkit;
using Android.Views.Animations;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Locations;
using Android.Preferences;
using Android.Provider;
using DaldeNex.ServiceContract;
using Refractored.Controls;
using ShowView;
using Android.Support.V7.App;

namespace DaldeNex.MathPad.Droid
{
    [Activity(
		Label = "MathStudio",
		MainLauncher = true,
		Theme = "@style/Theme.Splash",
		Icon = "@drawable/icon",
        NoHistory=true)]
    public class StartupActivity : AppCompatActivity
    {
        /// <summary>
        /// Keyed by the package name; AutoLogin reads the last saved credentials or external
        /// provider from it and saves an external login on success.
        /// </summary>
        CredentialStore _credentialStore;

        Stopwatch _stopwatch;
        /// <summary>
        /// Set only by the animation end handler and never reset.
        /// </summary>
        bool _animationEnded;
        /// <summary>
        /// Null means the login attempt has not finished yet; OnStartup sets it to true or false,
        /// and ShowNextScreenIfReady waits for a value.
        /// </summary>
        bool? _loggedIn;
        TextView _loadingTextView;

        protected override void OnCreate(Bundle bundle)
        {
            // Window features have to be requested before the content view is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SupportActionBar?.Hide();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.startup);
            _stopwatch = new Stopwatch();
            _stopwatch.Start();

            // The language code comes from a localized resource, so API requests ask for the
            // language of the resources in use.
            Global.Api.SetAcceptLanguage(Resources.GetString(Resource.String.TwoLetterISOLanguageName));
            _credentialStore = new CredentialStore(ApplicationInfo.PackageName);
            Analytics.OnAppOpen(this);
            // Every start counts towards the rating request, signed in or not.
            RatingRequestor.OnAppStart(this);
            var animated = FindViewById<AnimatedPathView>(Resource.Id.image);
            // Drives the view's "percentage" property from 0 to 1; the string must match a
            // settable property on AnimatedPathView. With the 1000 ms delay and 2000 ms duration,
            // the end handler fires about 3 s after start, the shortest time the splash shows.
            var pathAnimation = ObjectAnimator.OfFloat(animated, "percentage", 0.0f, 1.0f);
            pathAnimation.AnimationEnd += Anim_AnimationEnd;
            pathAnimation.StartDelay = 1000;
            pathAnimation.SetDuration(2000);
            pathAnimation.SetInterpolator(new LinearInterpolator());
            pathAnimation.Start();

            // fade in loading textview
            _loadingTextView = FindViewById<TextView>(Resource.Id.VersionTextView);
            var fade_in_anim = new AlphaAnimation(0, 1);
            fade_in_anim.Duration = 1500;
            _loadingTextView.StartAnimation(fade_in_anim);
        }

        /// <summary>
        /// async void returns to Android at the first await, so OnStartup finishes later. OnStart
        /// runs whenever the activity becomes visible, so the checks repeat if it is started again
        /// before finishing.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            await OnStartup();
        }

        void Anim_AnimationEnd(object sender, EventArgs e)
        {
            _animationEnded = true;
            ShowNextScreenIfReady();
        }

        /// <summary>
        /// Returns false only when an update is required. Offline, the update check is skipped and
        /// login is still tried. Any exception becomes _loggedIn = false so the splash can still
        /// move on.
        /// </summary>
        async Task<bool> OnStartup()
        {
            Log.Debug("MathStudio", "Begin of onstart");
            try
            {
                if (!IsOnline())
                {
                    Analytics.OnEvent("You are offline");
                    _loggedIn = await AutoLogin();
                }
                else
                {
                    if (await CheckIfUpdateRequired())
                    {
                        // When an update is required the dialog is already shown; its button
                        // leaves the app, so the splash stays under it and moves on nowhere.
                        return false;
                    }
                    else
                    {
                        _loggedIn = await AutoLogin();
                    }
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug("MathStudio", "In Startup, got Exception: " + ex.ToString());
                _loggedIn = false;
            }

            // If the animation is still running, this returns early and the animation end handler
            // makes the switch later.
            ShowNextScreenIfReady();
            return true;
        }

        /// <summary>
        /// Needs both a login result and a finished animation. After Finish, IsFinishing is true,
        /// so a later call from the other path returns early instead of starting MainActivity
        /// twice.
        /// </summary>
        void ShowNextScreenIfReady()
        {
            if (!_loggedIn.HasValue)
            {
                return;
            }
            if (!_animationEnded)
            {
                return;
            }
            if (IsFinishing)
            {
                return;
            }
            try
            {
                if (_loggedIn == true)
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTask);
                    StartActivity(intent);
                    Finish();
                }
                else
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTask);
                    StartActivity(intent);
                    Finish();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and rethrows it, so it is not swallowed.
                Analytics.OnException("Unable to start activity \"" + typeof(MainActivity).Name + "\"", ex);
                throw;
            }
        }

        /// <summary>
        /// Runs on a worker thread, so the network login and the wait on the web flow stay off the
        /// UI thread. An external provider is only tried when the username or password is empty.
        /// The result is false when nothing is stored, when login is refused, or when login throws.
        /// </summary>
        async Task<bool> AutoLogin()
        {
            bool result = await Task.Factory.StartNew(() =>
            {
                //
                // username + password
                //    
                var username = _credentialStore.LastUserName;
                var password = _credentialStore.LastPassword;
                if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                {
                    try
                    {
                        bool isLoggedin = Global.Api.Login(Consts.EduTokenUrl, username, password);
                        if (isLoggedin)
                        {
                            // Records the login and notifies Global before reporting success.
                            Analytics.OnLogin(this, username);
                            Global.OnLoggedIn();
                            return true;
                        }
                        // Failed to login -> credentials are not okay or the server is unavailable
                    }
                    catch (Exception ex)
                    {
                        Analytics.OnException("Unable to auto log in.", ex);
                    }
                }
                //
                // save username - external provider
                //
                else if (!string.IsNullOrEmpty(_credentialStore.LastExternalProvider))
                {
                    var provider = _credentialStore.LastExternalProvider;
                    // Bridges the WebView callbacks, which run on the UI thread, back to this
                    // worker thread. The WebView itself has to be created on the UI thread, hence
                    // RunOnUiThread.
                    var autoResetEvent = new AutoResetEvent(false);
                    // Captured by the callbacks, written before Set and read only after WaitOne
                    // returns.
                    bool loggedIn = false;
                    RunOnUiThread(() =>
                    {
                        var localWebView = new WebView(this);
                        localWebView.Settings.JavaScriptEnabled = true;
                        localWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                        localWebView.SetWebViewClient(new AuthWebViewClient(
                            // OnAuthSuccess
                            user =>
                            {
                                // hide browser
                                localWebView.Visibility = ViewStates.Gone;
                                localWebView.Destroy();
                                // An unregistered user still releases the wait, but loggedIn stays
                                // false, so the splash moves on as not logged in.
                                if (user.HasRegistered)
                                {
                                    _credentialStore.SaveExternalLogin(user.Username, provider);
                                    Global.OnLoggedIn();
                                    loggedIn = true;
                                }
                                autoResetEvent.Set();
                            },
                            // OnAuthFail
                            () =>
                            {
                                // hide browser
                                localWebView.Visibility = ViewStates.Gone;
                                localWebView.Destroy();
                                autoResetEvent.Set();
                            },
                            null));
                        // The provider name fills the placeholder in the Consts.EduExternalLogin
                        // format string.
                        var externalLogin = string.Format(Consts.EduExternalLogin, provider);
                        localWebView.LoadUrl(externalLogin);
                    });
                    // WaitOne has no timeout, so this task completes only after one of the two
                    // callbacks calls Set.
                    autoResetEvent.WaitOne();
                    return loggedIn;
                }
                return false;
            });
            return result;
        }

        /// <summary>
        /// The dialog is shown only when the API reports that an update is required and the
        /// activity is not finishing. The API result is returned either way, except for the early
        /// return below.
        /// </summary>
        public async Task<bool> CheckIfUpdateRequired()
        {
            bool result = await Global.Api.IsUpdateRequired();
            if (result)
            {
                if (!IsFinishing)
                {
                    try
                    {
                        var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
                        var view = LayoutInflater.Inflate(Resource.Layout.update_required, null);
                        builder.SetView(view);
                        // Non-cancelable, so Back cannot dismiss the dialog and the button is the
                        // only way out.
                        builder.SetCancelable(false)
                            .SetPositiveButton(Resource.String.GoToGooglePlay, (o, e) =>
                            {
                                var appPackageName = Application.PackageName;
                                try
                                {
                                    // Tries the store app's market: link first and falls back to
                                    // the web page when that start throws, for example when no app
                                    // handles market: links.
                                    StartActivity(new Intent(Intent.ActionView,
                                        Android.Net.Uri.Parse("market://details?id=" + appPackageName)));
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        StartActivity(new Intent(Intent.ActionView,
                                            Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" +
                                                                  appPackageName)));
                                    }
                                    catch (Exception ex2)
                                    {
                                        Analytics.OnException("Unable to open google play store.", ex2);
                                    }
                                }
                                // Runs whether or not a store page opened, closing this activity
                                // and those below it in the task that share its affinity.
                                FinishAffinity();
                            });

                        if (IsFinishing)
                        {
                            // Returning false here makes OnStartup go on to auto login even though
                            // an update was reported.
                            return false;
                        }
                        builder.Create().Show();
                    }
                    catch (Exception ex)
                    {
                        Analytics.OnException("Unable to show Update Required popup in Startup activity.", ex);
                        throw;
                    }
                }
            }
            return result;
        }

        public bool IsOnline()
        {
            ConnectivityManager cm =
                (ConnectivityManager)GetSystemService(Context.ConnectivityService);

            // ActiveNetworkInfo is null when there is no default network; IsConnected also
            // requires the connection to be established, not just available.
            var activeNetwork = cm.ActiveNetworkInfo;
            bool isOnline = activeNetwork != null && activeNetwork.IsConnected;
            return isOnline;
        }
    }

    /// <summary>
    /// Derived classes that override Activate or Deactivate must call the base method to keep
    /// Activated in step.
    /// </summary>
    abstract class UiBuilder
    {
        public bool Activated { get; private set; }

        public virtual void Activate()
        {
            Activated = true;
        }

        public virtual void Deactivate()
        {
            Activated = false;
        }
    }
}
