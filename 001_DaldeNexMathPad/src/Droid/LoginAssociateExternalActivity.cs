/*
 * Lets a user who signed in through an external provider but has no account yet confirm a user
 * name and email and register them. OnCreate fills both fields from the USERNAME and USER_EMAIL
 * extras that LoginExternalActivity sends, and keeps PROVIDER and CONTEXT for later. The click
 * handler checks both fields, shows a spinner that cannot be cancelled, and runs the registration
 * on a background task. On success it saves the login with the provider and reopens
 * LoginExternalActivity in a fresh task. Any failure is shown to the user.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using DaldeNex.ServiceContract;
using Xamarin.Auth;

namespace DaldeNex.MathPad.Droid
{
    [Activity(Label = "MathStudio", Theme = "@style/Theme.Splash", Icon = "@drawable/icon")]
    class LoginAssociateExternalActivity : AppCompatActivity
    {
        /// <summary>
        /// Xamarin.Auth
        /// </summary>
        private CredentialStore _credentialStore;

        /// <summary>
        /// External login provider
        /// </summary>
        private string _prodiver;

        /// <summary>
        /// Value from the CONTEXT extra, passed on unchanged to the next activity and only when it
        /// is non-empty.
        /// </summary>
        private string _context;

        protected override void OnCreate(Bundle bundle)
        {
            // Android requires window features to be requested before content is added, so this
            // has to come before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SupportActionBar?.Hide();

            base.OnCreate(bundle);

            // Create your application here

            SetContentView(Resource.Layout.ActivityLoginExternalAssociate);

            // The credential store is keyed by this app's package name, the same way
            // LoginExternalActivity builds it.
            _credentialStore = new CredentialStore(ApplicationInfo.PackageName);

            // Missing extras come back as null, which leaves a field empty; the click handler then
            // rejects it.
            var userName = Intent.GetStringExtra("USERNAME");
            var userEmail = Intent.GetStringExtra("USER_EMAIL");
            _prodiver = Intent.GetStringExtra("PROVIDER");
            _context = Intent.GetStringExtra("CONTEXT");

            FindViewById<TextView>(Resource.Id.editTextUserName).Text = userName;
            FindViewById<TextView>(Resource.Id.editTextUserEmail).Text = userEmail;

            FindViewById<Button>(Resource.Id.buttonAssociateExternal).Click += LoginAssociateExternal_Click;
        }

        private async void LoginAssociateExternal_Click(object sender, EventArgs e)
        {
            // The values are read back from the fields, so any edit the user makes replaces what
            // arrived in the extras.
            var login = FindViewById<TextView>(Resource.Id.editTextUserName).Text;
            if (string.IsNullOrEmpty(login))
            {
                MessageBox.ShowToastError(this, GetString(Resource.String.edit_login_error));
                return;
            }

            var email = FindViewById<TextView>(Resource.Id.editTextUserEmail).Text;
            if (string.IsNullOrEmpty(email))
            {
                MessageBox.ShowToastError(this, GetString(Resource.String.login_email_hint_error));
                return;
            }

            // The dialog is declared outside the try so the later catch can hide it. If showing it
            // fails, the error is logged and rethrown, and registration never starts.
            ProgressDialog dialog;
            try
            {
                dialog = new ProgressDialog(new ContextThemeWrapper(this, Resource.Style.DialogTheme));
                dialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                dialog.SetMessage($"{GetString(Resource.String.action_registering)}...");
                dialog.SetCancelable(false);
                dialog.Indeterminate = true;
                dialog.Show();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show ProgressDialog in LoginAssociateExternal activity.", ex);
                throw;
            }

            try
            {
                // The registration call runs off the UI thread. The culture string is read from
                // resources inside the task.
                await Task.Factory.StartNew(() =>
                {
                    var culture = Resources.GetString(Resource.String.edu_culture);
                    Global.Api.RegisterExternal(new ExternalRegistrationDto { UserName = login, Email = email, Culture = culture });
                });

                // If the screen closed while registration ran, the login is neither saved nor
                // navigated from.
                if (IsFinishing)
                {
                    //the screen has already been closed, so we can't redirect anywhere
                    dialog.Dismiss();
                    return;
                }

                // The login is saved only after registration returned without throwing.
                _credentialStore.SaveExternalLogin(login, _prodiver);
                dialog.Dismiss();

                try
                {
                    var intent = new Intent(this, typeof(LoginExternalActivity));
                    if (!string.IsNullOrEmpty(_context))
                    {
                        intent.PutExtra("CONTEXT", _context);
                    }
                    intent.PutExtra("PROVIDER", _prodiver);

                    // ClearTask with NewTask makes the login screen the root of a new task, so
                    // Back cannot return here.
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);
                    Finish();
                }
                catch (Exception ex)
                {
                    // The rethrown error reaches the outer catch, which shows it to the user.
                    Analytics.OnException($"Unable to start activity \"{typeof(LoginExternalActivity).Name}\"", ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Errors from either registration or navigation end here. The spinner is hidden
                // and the user stays on this screen with the fields filled in.
                dialog.Hide();
                MessageBox.ShowException(this, ex);
            }
        }
    }
}
