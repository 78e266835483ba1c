/*
 * Shows user-facing messages, either as an alert dialog with a single OK button or as a long red
 * toast for errors. ShowException uses the body content of a web API proxy response exception when
 * it has any and otherwise falls back to a generic localized message. Any failure to display a
 * message is reported to analytics and rethrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace DaldeNex.MathPad.Droid
{
	static class MessageBox
	{
		public static void ShowException(Activity context, Exception ex)
		{
			string errorContent = context.GetString(Resource.String.ExceptionMessage);
			if (ex is WebApi.Client.WebApiProxyResponseException httpResponseEx && !string.IsNullOrEmpty(httpResponseEx.Content))
				errorContent = httpResponseEx.Content;

			ShowMessage(context, errorContent);
		}

		public static void ShowMessage(Activity context, string message, Action action = null)
		{
			try
			{
				// On a finishing activity, the message is dropped and the action never runs.
				if (context.IsFinishing)
					return;

				new AlertDialog.Builder(new Android.Support.V7.View.ContextThemeWrapper(context, Resource.Style.AppCompatAlertDialogStyle))
					.SetNeutralButton("OK", delegate
					{
						action?.Invoke();

					}).SetMessage(message).Show();
			}
			catch (Exception ex)
			{
				Analytics.OnException("Unable to Show Message in MessageBox.", ex);
				throw;
			}
		}

		public static void ShowToastError(Context context, string message)
		{
			try
			{
				var toast = Toast.MakeText(context, message, ToastLength.Long);
				toast.View.SetBackgroundColor(Color.DarkRed);
				// White text is applied only when the toast's view contains a TextView with the
				// message id.
				if (toast.View.FindViewById(Resource.Id.message) is TextView toastText)
					toastText.SetTextColor(Color.White);
				toast.Show();
			}
			catch (Exception ex)
			{
				Analytics.OnException("Unable to Show Error in MessageBox.", ex);
				throw;
			}
		}
	}
}
