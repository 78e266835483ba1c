/*
 * Decides when to prompt for an app rating using per-user counters and flags in
 * UserSettingsService, keyed by the current username or by null when no user is logged in. Each
 * method creates its own settings service instance and reads or updates one value.
 */
using Android.Content;

namespace DaldeNex.MathPad.Droid
{
	static class RatingRequestor
	{
		public static bool IsItTimeToAskForRating(Context context)
		{
			var userSettings = new UserSettingsService(Global.CurrentUser?.Username, context);

			// Asks only after at least two app starts and when the solved count is a multiple of
			// 8; counts 0, 8 and 16 pass, while 7 does not.
			if (userSettings.NeverAskForRating || userSettings.AppRated || userSettings.AppStartCount < 2 || userSettings.SolvedProblemsCount % 8 != 0)
				return false;

			return true;
		}

		public static void AskForRating(Context context)
		{
			var userSettings = new UserSettingsService(Global.CurrentUser?.Username, context);

			// Once marked rated, IsItTimeToAskForRating returns false from then on.
			userSettings.AppRated = true;
		}

		public static void PostponeRatingRequest()
		{
		}

		public static void NeverAskFotRating(Context context)
		{
			var userSettings = new UserSettingsService(Global.CurrentUser?.Username, context);

			userSettings.NeverAskForRating = true;
		}

		public static void OnProblemSolved(Context context)
		{
			var userSettings = new UserSettingsService(Global.CurrentUser?.Username, context);

			userSettings.SolvedProblemsCount++;
		}

		public static void OnAppStart(Context context)
		{
			var userSettings = new UserSettingsService(Global.CurrentUser?.Username, context);

			userSettings.AppStartCount++;
		}
	}
}
