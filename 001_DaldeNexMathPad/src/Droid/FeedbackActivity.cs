/*
 * Collects a feedback message, sender and star rating, then sends them with the request id from
 * the intent and the current username through Global.Api on a background task. While sending,
 * inputs are disabled and a non-cancelable spinner is shown. On success a five-star rating leads
 * to a store rating prompt unless user settings rule it out; otherwise a confirmation closes the
 * screen. On failure the inputs come back and an error toast appears.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using System.Threading.Tasks;
using System;
using Android.Support.V7.App;
using Android.Views;

namespace DaldeNex.MathPad.Droid
{
	[Activity (Label = "MathStudio", Icon="@drawable/icon", NoHistory = true)]
	public class FeedbackActivity : AppCompatActivity
	{
		private UserSettingsService _userSettingsService;

		private string _requestId;

		private User _userInfo;

		private EditText _senderTextView;
		private EditText _messageTextView;
		private RatingBar _ratingBar;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.Feedback);

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowHomeEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			SetTitle(Resource.String.Feedback);

			// A missing RequestId extra becomes an empty string, which is what SendFeedback then
			// receives.
			_requestId = Intent.GetStringExtra("RequestId") ?? "";

			var sendButton = FindViewById<Button>(Resource.Id.button1);
			sendButton.Click += SendButton_Click;

			_senderTextView = FindViewById<EditText> (Resource.Id.editText2);
			_messageTextView = FindViewById<EditText> (Resource.Id.editText1);
			_ratingBar = FindViewById<RatingBar> (Resource.Id.ratingBar1);

			// With a signed-in user, the sender field is prefilled with their email and focus
			// moves to the message.
			_userInfo = Global.CurrentUser;
			if (_userInfo != null) {
				_senderTextView.Text = _userInfo.Email;
				_messageTextView.RequestFocus ();
			}

			// Username is null when no user is signed in.
			_userSettingsService = new UserSettingsService (Global.CurrentUser?.Username, this);
		}

		private async void SendButton_Click (object sender, System.EventArgs e)
		{
			var sendButton = FindViewById<Button> (Resource.Id.button1);
			var senderName = _senderTextView.Text;
			var message = _messageTextView.Text;
			// Convert.ToByte rounds the float rating to the nearest whole star, ties to even, so
			// 4.5 becomes 4.
			var stars = Convert.ToByte (_ratingBar.Rating);

			if (!Validate (senderName, message, stars))
				return;

			// Disabling the button stops a second send while one is in progress.
			DisableUi (sendButton);

			var dialog = ShowLoadingIndicator ($"{GetString (Resource.String.SendingLabel)}...");
			try {
				await Task.Factory.StartNew (() => {
					Global.Api.SendFeedback (_requestId, Global.CurrentUser?.Username, senderName, message, stars);
				});

				EnableUi (sendButton);
				dialog.Dismiss ();

				// Only a rounded rating of 5 qualifies, and only if the user has neither declined
				// nor already rated; e.g. 4 stars shows the confirmation, whose callback finishes
				// the activity.
				if (stars > 4 && !_userSettingsService.NeverAskForRating && !_userSettingsService.AppRated) {
					AskForRatingInGooglePlay ();
				} 
				else {
					MessageBox.ShowMessage (this, GetString (Resource.String.SendFeedbackResult), Finish);
				}
			}
			catch (Exception ex) {
				EnableUi (sendButton);

				Analytics.OnException ("Unable to send a feedback.", ex);

				dialog.Hide ();

				MessageBox.ShowToastError (this, GetString (Resource.String.ErrorMessage));

				return;
			}
		}

		private void DisableUi (Button sendButton)
		{
			_senderTextView.Enabled = false;
			_messageTextView.Enabled = false;
			sendButton.Enabled = false;
			_ratingBar.Enabled = false;
		}

		private void EnableUi (Button sendButton)
		{
			_ratingBar.Enabled = true;
			_senderTextView.Enabled = true;
			_messageTextView.Enabled = true;
			sendButton.Enabled = true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var itemId = item.ItemId;
			if (itemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private bool Validate(string senderName, string message, byte stars)
		{
			// Rejected only when there are no stars and the message is blank; e.g. 0 stars with "
			// " shows a message, 3 stars with no text passes.
			if (stars <= 0) {
				if (string.IsNullOrWhiteSpace (message)) {
					MessageBox.ShowMessage (this, GetString (Resource.String.AboutMessage), null);
					return false;
				}
			}

			return true;
		}

		private ProgressDialog ShowLoadingIndicator (string message)
		{
			try {
				var progress = new ProgressDialog (new ContextThemeWrapper (this, Resource.Style.NonTransparentDialog));
				progress.SetProgressStyle (ProgressDialogStyle.Spinner);
				progress.SetMessage (message);
				// Not cancelable, so the user cannot dismiss it mid-send; the caller must close
				// it.
				progress.SetCancelable (false);
				progress.Indeterminate = true;
				progress.Show ();

				return progress;
			}
			catch (Exception ex) {
				Analytics.OnException ("Unable to show ProgressDialog in Feedback activity.", ex);
				throw;
			}
		}

		private void AskForRatingInGooglePlay ()
		{
			var builder = new Android.Support.V7.App.AlertDialog.Builder (this);
			var dialogView = LayoutInflater.Inflate (Resource.Layout.RateDialog, null);
			builder.SetView (dialogView);
			// Every button finishes the activity; positive also records the rating request and
			// opens the store, neutral records that the user should never be asked.
			builder.SetNegativeButton (Resource.String.NegativeButtonText, (o, e) => {
				Finish ();
			});
			builder.SetPositiveButton (Resource.String.PositiveButtonText, (o, e) => {
				RatingRequestor.AskForRating (this);
				Finish ();
				GooglePlay.GoToMarket (this);
			});
			builder.SetNeutralButton (Resource.String.NeutralButtonText, (o, e) => {
				RatingRequestor.NeverAskFotRating (this);
				Finish ();
			});
			builder.SetCancelable (false);
			var alert = builder.Create ();

			// Skips showing the dialog if the activity is already finishing.
			if (IsFinishing)
				return;

			alert.Show ();
		}
	}
}
