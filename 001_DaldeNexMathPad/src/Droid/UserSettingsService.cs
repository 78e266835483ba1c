/*
 * Keeps user settings as strings in the default shared preferences. With a user name, keys are
 * written with a "name: key" prefix, and reads fall back to the unprefixed key when the prefixed
 * value is missing or empty, so values saved without a user still apply. Booleans are stored as
 * "1" or "0", counts as decimal text, and the main activity state as its byte value.
 */
using System;
using Android.Content;
using Android.Preferences;

namespace DaldeNex.MathPad.Droid
{
	class UserSettingsService
	{
		/// <summary>
		/// Null or empty means keys are used without a prefix.
		/// </summary>
		readonly string _userName;
		readonly Context _context;

		public UserSettingsService (string userName, Context context)
		{
			_userName = userName;
			_context = context;
		}

		void Save (string name, string value)
		{
			var settings = PreferenceManager.GetDefaultSharedPreferences (_context);
			var editor = settings.Edit ();
			if (string.IsNullOrEmpty (_userName)) {
				editor.PutString (name, value);
			} else {
				// For user name "u1" and setting "AppRated", the key is "u1: AppRated".
				editor.PutString (string.Format ("{0}: {1}", _userName, name), value);
			}

			// Apply updates the in-memory preferences at once and writes them to disk in the
			// background.
			editor.Apply ();
		}

		string Get (string name)
		{
			var settings = PreferenceManager.GetDefaultSharedPreferences (_context);
			if (string.IsNullOrEmpty (_userName)) {
				return settings.GetString (name, null);
			}
			var result = settings.GetString (string.Format ("{0}: {1}", _userName, name), null);
			// An empty prefixed value also falls back, so storing "" for a user can never hide the
			// unprefixed value.
			return string.IsNullOrEmpty (result) ? settings.GetString (name, null) : result;
		}

		public bool IsFirstRun {
			get {
				var value = Get ("WelcomeGreeting");
				// Unlike the other flags, a missing value means true; only a stored "0" makes this
				// false.
				return string.IsNullOrEmpty (value) || value != "0";
			}
			set {
				Save ("WelcomeGreeting", value ? "1" : "0");
			}
		}

		public bool SolverTourTaken {
			get {
				var value = Get ("SolverTourTaken");
				// Only "1" counts as true; a missing value or "0" reads as false.
				return !string.IsNullOrEmpty (value) && value == "1";
			}
			set {
				Save ("SolverTourTaken", value ? "1" : "0");
			}
		}

		/// <summary>
		/// Marks whether user is rated or not.
		/// If user is rated, `AppRated` value will be "1"
		/// </summary>
		public bool AppRated {
			get {
				var value = Get ("AppRated");
				return !string.IsNullOrEmpty (value) && value == "1";
			}
			set {
				Save ("AppRated", value ? "1" : "0");
			}
		}

		/// <summary>
		/// Returns value of "Never ask me again" button of rating popup.
		/// If `NeverAskForRating` value is "1", then never show rating popup again.
		/// </summary>
		public bool NeverAskForRating {
			get {
				var value = Get ("NeverAskForRating");
				return !string.IsNullOrEmpty (value) && value == "1";
			}
			set {
				Save ("NeverAskForRating", value ? "1" : "0");
			}
		}


		/// <summary>
		/// Number of times app opened.
		/// </summary>
		public int AppStartCount {
			get {
				var value = Get ("AppStartCount");
				int result = 0;
				if (!string.IsNullOrEmpty (value)) {
					// int.Parse throws FormatException if the stored text is not an integer; a
					// missing value reads as 0.
					result = int.Parse (value);
				}
				return result;
			}
			set {
				Save ("AppStartCount", value.ToString ());
			}
		}

		/// <summary>
		/// Number of problems solved by user before.
		/// </summary>
		public int SolvedProblemsCount {
			get {
				var value = Get ("SolvedProblemsCount");
				int result = 0;
				if (!string.IsNullOrEmpty (value)) {
					result = int.Parse (value);
				}
				return result;
			}
			set {
				Save ("SolvedProblemsCount", value.ToString ());
			}
		}

        /// <summary>
        /// Returns null when nothing is stored or the text does not parse as a byte, for example
        /// "300". A parsed byte is cast without checking that it names a defined enum member.
        /// </summary>
        public MainActivityStates? MainActivityState {
            get {
                var data = Get ("MainActivityState");
                if(!string.IsNullOrEmpty(data))
                {
                    byte state;
                    if(byte.TryParse(data, out state))
                    {
                        return (DaldeNex.MathPad.Droid.MainActivityStates)state;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            set {
                // Saving null removes the key in shared preferences, so later reads return null
                // unless an unprefixed value exists.
                if(value!=null)
                Save ("MainActivityState", Convert.ToString((byte)value));
                else Save ("MainActivityState", null);
            }
        }
	}
}
