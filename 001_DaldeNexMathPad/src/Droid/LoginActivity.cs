/*
 * Signs the user in with a username and password against the token URL, hands off to
 * LoginExternalActivity for VKontakte or Facebook, or opens registration. Credentials saved in
 * CredentialStore prefill the fields. An optional CONTEXT extra received at start is forwarded to
 * whichever activity comes next. A password login runs on a background task behind a
 * non-cancelable spinner. On success it saves the credentials, starts MainActivity as a fresh task
 * and finishes; on a failed login or an error, a toast explains why.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using static Android.Views.View;
using Android.Views.InputMethods;
using Android.Gms.Common;
using System.Threading.Tasks;
using System.Net.Http;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Represents activity that logs in the user.
    /// </summary>
    [Activity(Label = "MathStudio", Theme = "@style/Theme.Splash", Icon = "@drawable/icon", MainLauncher = false)]
    
    internal class LoginActivity : AppCompatActivity
    {
        private CredentialStore _credentialStore;
        /// <summary>
        /// Holds the CONTEXT string extra, or null when the starting intent had none.
        /// </summary>
        private string _context;

        protected override void OnCreate(Bundle bundle)
        {
            // Window features must be requested before content is set, so this comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SupportActionBar?.Hide();
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.login_view);

            _credentialStore = new CredentialStore(ApplicationInfo.PackageName);
            var lastLoginUserName = _credentialStore.LastUserName;
            var lastPassword = _credentialStore.LastPassword;
            // Prefill happens only when both values are non-blank; a saved name without a password
            // leaves both fields empty.
            if (!string.IsNullOrWhiteSpace(lastLoginUserName) && !string.IsNullOrWhiteSpace(lastPassword))
            {
                FindViewById<TextView>(Resource.Id.textView1).Text = lastLoginUserName;
                FindViewById<TextView>(Resource.Id.tvPassword).Text = lastPassword;
            }

            // Adding login button click functionality
            Button loginButton = FindViewById<Button>(Resource.Id.btnSignin);
            loginButton.Click += LoginButton_Click;

            // Adding register button click functionality
            Button registerButton = FindViewById<Button>(Resource.Id.btnGoRegistration);
            registerButton.Click += RegisterButton_Click;

            // Adding external provider buttons click functionality
            FindViewById<Button>(Resource.Id.btnLoginVk).Click += LoginVkButton_Click;
            FindViewById<Button>(Resource.Id.btnLoginFacebook).Click += LoginFacebookButton_Click;

            // Read after the handlers are attached, which is safe because the value is only used
            // once a button is tapped.
            _context = Intent.GetStringExtra("CONTEXT");
        }

        private void LoginVkButton_Click(object sender, EventArgs args)
        {
            try
            {
                var intent = new Intent(this, typeof(LoginExternalActivity));
                // PROVIDER names the external sign-in provider for LoginExternalActivity.
                intent.PutExtra("PROVIDER", "VKontakte");
                // A null or empty context is not forwarded, so the next activity sees no CONTEXT
                // extra.
                if (!string.IsNullOrEmpty(_context))
                {
                    intent.PutExtra("CONTEXT", _context);
                }
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                Analytics.OnException($"Unable to start activity \"{nameof(LoginExternalActivity)}\"", ex);
                // The exception is rethrown after reporting, so the failure still surfaces.
                throw;
            }
        }

        private void LoginFacebookButton_Click(object sender, EventArgs args)
        {
            try
            {
                var intent = new Intent(this, typeof(LoginExternalActivity));
                // Identical to the VKontakte handler except for the provider name.
                intent.PutExtra("PROVIDER", "Facebook");
                if (!string.IsNullOrEmpty(_context))
                {
                    intent.PutExtra("CONTEXT", _context);
                }

                StartActivity(intent);
            }
            catch (Exception ex)
            {
                Analytics.OnException($"Unable to start activity \"{nameof(LoginExternalActivity)}\"", ex);
                throw;
            }
        }

        /// <summary>
        /// Opens registration activity.
        /// </summary>
        private void RegisterButton_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(RegistrationActivity));
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                Analytics.OnException($"Unable to start activity \"{nameof(RegistrationActivity)}\"", ex);
                throw;
            }
        }

        /// <summary>
        /// As an async void event handler, any exception from the awaited task is handled in its
        /// own catch block below.
        /// </summary>
        private async void LoginButton_Click(object sender, EventArgs e)
        {
            var userNameTextView = FindViewById<TextView>(Resource.Id.textView1);
            var passwordTextView = FindViewById<TextView>(Resource.Id.tvPassword);
            string userName = userNameTextView.Text;
            string password = passwordTextView.Text;
            // The username is checked before the password, and blank or whitespace-only values
            // stop the login with a toast.
            if (string.IsNullOrWhiteSpace(userName))
            {
                MessageBox.ShowToastError(this, GetString(Resource.String.enter_username));
                return;
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                MessageBox.ShowToastError(this, GetString(Resource.String.enter_password));
                return;
            }

            var inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // CurrentFocus is null when no view has focus, and then the keyboard is left alone.
            var token = CurrentFocus?.WindowToken;
            if (token != null)
            {
                inputManager.HideSoftInputFromWindow(token, HideSoftInputFlags.NotAlways);
            }

            var dialog = ShowLoadingIndicator(GetString(Resource.String.logging_in)+"...");
            try
            {
                // Login runs off the UI thread; OnLogin and OnLoggedIn also run on that background
                // thread, before the result comes back.
                bool loggedIn = await Task.Factory.StartNew(() => {
                    bool isLoggedIn = Global.Api.Login(Consts.EduTokenUrl, userName, password);
                    if (isLoggedIn)
                    {
                        Analytics.OnLogin(this, userName);
                        Global.OnLoggedIn();
                    }
                    return isLoggedIn;
                });
                
                // If the activity is finishing, it dismisses the dialog and stops here without
                // saving credentials.
                if(IsFinishing)
                {
                    dialog.Dismiss();
                    return;
                }
                dialog.Dismiss();

                if (loggedIn)
                {
                    // Credentials are saved only after a successful login while the activity is
                    // still running; they fill the fields on the next start.
                    _credentialStore.SaveCredentials(userName, password);
                    
                    var intent = new Intent(this, typeof(MainActivity));
                    if (!string.IsNullOrEmpty(_context))
                    {
                        intent.PutExtra("CONTEXT", _context);
                    }
                    // ClearTask with NewTask drops the earlier screens, so Back cannot return to them.
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);

                    Finish(); //Stop another effort for logging in
                }
                else
                {
                    // Reached when Login returned false, which shows a different message from the
                    // connection error below.
                    MessageBox.ShowToastError(this, GetString(Resource.String.Error_logging_in));
                }
            }
            catch (Exception ex)
            {
                // Exceptions here include those from the background task, such as failures inside
                // Login.
                Analytics.OnException("Unable to log in.", ex);
                    dialog.Hide();

                    MessageBox.ShowToastError(this, GetString(Resource.String.error_connecting_to_mathpad));
            }
        }

        /// <summary>
        /// The spinner cannot be cancelled by the user, so only the caller's Dismiss or Hide
        /// removes it.
        /// </summary>
        private ProgressDialog ShowLoadingIndicator(string message)
        {
            try
            {
                var dialog = new ProgressDialog(new ContextThemeWrapper(this, Resource.Style.DialogTheme));
                dialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                dialog.SetMessage(message);
                dialog.SetCancelable(false);
                dialog.Indeterminate = true;
                dialog.Show();
                return dialog;
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show ProgressDialog in Login activity.", ex);
                throw;
            }
        }
    }
}
