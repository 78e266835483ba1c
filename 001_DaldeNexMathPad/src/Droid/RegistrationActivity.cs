/*
 * Registration screen that collects login, email, language and password with confirmation. Fields
 * are validated in order, stopping at the first missing or mismatched one with a red toast. It
 * then shows a non-cancelable progress dialog, registers and logs in on a background task, saves
 * the credentials, and restarts MainActivity as a new task. Any failure from the background work
 * or the activity start hides the dialog and shows an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
	[Activity(Label = "MathStudio", Icon = "@drawable/icon", Theme = "@style/Theme.Splash")]
	class RegistrationActivity : AppCompatActivity
	{
		/// <summary>
		/// Maps culture codes to the display names the spinner lists; the code is recovered by
		/// reverse lookup when registering.
		/// </summary>
		readonly Dictionary<string, string> _culturesDictionary = new Dictionary<string, string>();
		CredentialStore _credentialStore;

		protected override void OnCreate(Bundle bundle)
		{
			// The window feature is requested before the content view is set, as Android requires.
			RequestWindowFeature(WindowFeatures.NoTitle);
			SupportActionBar?.Hide();
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Registration);

			_credentialStore = new CredentialStore(ApplicationInfo.PackageName);

			var button = FindViewById<Button>(Resource.Id.button1);
			button.Click += Register_Click;
			_culturesDictionary.Add("ru", "Русский");
			_culturesDictionary.Add("en", "English");

			var spinner = FindViewById<Spinner>(Resource.Id.cultureSpinner);
			var adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerField, _culturesDictionary.Values.ToArray());
			adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			spinner.Adapter = adapter;
			// Preselects the spinner item that matches the app's resource culture.
			string currentCulture = Resources.GetString(Resource.String.CurrentCulture);
			if (!string.IsNullOrEmpty(currentCulture) && _culturesDictionary.ContainsKey(currentCulture))
			{
				int positionOfIt = adapter.GetPosition(_culturesDictionary[currentCulture]);
				spinner.SetSelection(positionOfIt);
			}
			else
			{
				var index = adapter.GetPosition(_culturesDictionary[Resources.GetString(Resource.String.CurrentCulture)]);
				spinner.SetSelection(index);
			}
		}

		async void Register_Click(object sender, EventArgs e)
		{
			var login = FindViewById<TextView>(Resource.Id.loginEditText).Text;
			if (string.IsNullOrEmpty(login))
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.LoginIsNotSpecified));
				return;
			}

			var email = FindViewById<EditText>(Resource.Id.email).Text;
			if (string.IsNullOrEmpty(email))
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.EmailIsNotSpecified));
				return;
			}

			var culture = FindViewById<Spinner>(Resource.Id.cultureSpinner).SelectedItem;
			if (culture == null)
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.CultureIsNotSpecified));
				return;
			}

			var password = FindViewById<TextView>(Resource.Id.passwordEditText).Text;
			if (string.IsNullOrEmpty(password))
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.PasswordIsNotSpecified));
				return;
			}

			var confirmationPassword = FindViewById<TextView>(Resource.Id.confirmationPassword).Text;
			if (string.IsNullOrEmpty(confirmationPassword))
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.ConfirmPasswordIsNotSpecified));
				return;
			}

			// The comparison is ordinal, so passwords differing only in letter case are rejected.
			if (!string.Equals(password, confirmationPassword))
			{
				MessageBox.ShowToastError(this, GetString(Resource.String.PasswordsAreNotEqual));
				return;
			}

			ProgressDialog dialog;
			try
			{
				// If the dialog cannot be created, the failure is logged and rethrown before any
				// request is sent.
				dialog = new ProgressDialog(new ContextThemeWrapper(this, Resource.Style.AppCompatAlertDialogStyle));

				dialog.SetProgressStyle(ProgressDialogStyle.Spinner);
				dialog.SetMessage($"{GetString(Resource.String.RegistrationProcessMessage)}...");
				dialog.SetCancelable(false);
				dialog.Indeterminate = true;
				dialog.Show();
			}
			catch (Exception ex)
			{
				Analytics.OnException("Unable to show ProgressDialog in Registration activity.", ex);
				throw;
			}

			try
			{
				await Task.Factory.StartNew(() =>
				{
					// Finds the code by matching the selected display name case-insensitively;
					// with no match, the key is null.
					var cultureCode = _culturesDictionary.FirstOrDefault(c => string.Equals(c.Value, culture.ToString(), StringComparison.InvariantCultureIgnoreCase)).Key;
					Global.Api.Register(new RegistrationDto
					{
						UserName = login,
						Email = email,
						Password = password,
						Culture = cultureCode
					});

					// A failed login becomes a Forbidden web API proxy exception, so it reaches
					// the catch below and is shown to the user.
					bool loggedIn = Global.Api.Login(Consts.EduTokenUrl, login, password);
					if (!loggedIn)
						throw new WebApi.Client.WebApiProxyResponseException(System.Net.HttpStatusCode.Forbidden, GetString(Resource.String.AuthenticationError));

					Analytics.OnLogin(this, login);
					Global.OnLoggedIn();
				});

				// If the activity finished during the await, the dialog is dismissed without
				// saving credentials or navigating.
				if (IsFinishing)
				{
					dialog.Dismiss();
					return;
				}

				_credentialStore.SaveCredentials(login, password);

				dialog.Dismiss();

				try
				{
					var intent = new Intent(this, typeof(MainActivity));
					// ClearTask with NewTask empties the back stack, so Back from the main screen
					// does not return to registration.
					intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
					StartActivity(intent);
					Finish();
				}
				catch (Exception ex)
				{
					Analytics.OnException($"Unable to start activity \"{typeof(MainActivity).Name}\"", ex);
					throw;
				}
			}
			catch (Exception ex)
			{
				dialog.Hide();
				MessageBox.ShowException(this, ex);
			}
		}
	}
}
