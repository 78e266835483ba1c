using System;
using Com.Crashlytics.Android;
using Firebase;
using Firebase.Analytics;
using Firebase.Iid;
using IO.Fabric.Sdk.Android;
using Android.Runtime;
using Java.Lang;
using Exception = System.Exception;

namespace DaldeNex.MathPad.Droid
{
    using Android.App;
    using Android.OS;

    /// <summary>
    /// Provides static methods for analytics.
    /// </summary>
    internal static class Analytics
    {
        public const string LoginEvent = "login";
        public const string SolveEvent = "problem_solved";
        public const string ShowcaseCompletedEvent = "showcase_completed";
        public const string NoSolutionEvent = "problem_no_solution";
        public const string SolutionErrorEvent = "problem_solution_error";
        public const string AppOpen = "app_open";
        public const string AppShare = "app_share";
        public const string AppRate = "go_to_google_play_to_rate";
        private static Crashlytics _crashlytics;

        /// <summary>
        /// Called when app starts.
        /// </summary>
        /// <param name="activity">The starting activity.</param>
        public static void OnAppOpen(Activity activity)
        {
            // The handlers are added on every call, so each repeated call reports each unhandled
            // exception once more.
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += CurrentDomain_UnhandledException;

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_OnUnhandledException;
            FirebaseApp app = FirebaseApp.InitializeApp(activity);
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);

            if (app != null)
            {
                // The messaging token is sent only when Firebase initialized; it can still be
                // null.
                Global.Api.SetFirebaseToken(FirebaseInstanceId.Instance.Token);
            }

            firebaseAnalytics.LogEvent(AppOpen, new Bundle());

            // Crashlytics must go through Fabric before OnException can log to
            // Crashlytics.Instance.
            _crashlytics = new Crashlytics();
            Fabric.With(activity, _crashlytics);
        }

        public static void OnMainActivityOpen(Activity mainActivity)
        {
        }

        private static void AndroidEnvironment_OnUnhandledException(
            object sender, RaiseThrowableEventArgs e)
        {
            OnException("Unhandled Exception", e.Exception);
        }

        private static void CurrentDomain_UnhandledException(
            object sender, UnhandledExceptionEventArgs e)
        {
            // The cast fails if the runtime raises a non-System.Exception object.
            OnException("Unhandled Exception", (Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Called when Edu account is logged in.
        /// </summary>
        /// <param name="activity">The logged in activity.</param>
        /// <param name="userName">The logged in username.</param>
        public static void OnLogin(Activity activity, string userName)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
            // The username becomes both the analytics user id and the crash report identity.
            firebaseAnalytics.SetUserId(userName);
            firebaseAnalytics.LogEvent(LoginEvent, new Bundle());
            Crashlytics.SetUserIdentifier(userName);
            Crashlytics.SetUserName(userName);
        }

        /// <summary>
        /// Called when the user solved problem.
        /// </summary>
        /// <param name="activity">The activity to log the solving.</param>
        public static void OnSolved(Activity activity)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
            firebaseAnalytics.LogEvent(SolveEvent, new Bundle());
        }

        /// <summary>
        /// Posts user event.
        /// </summary>
        /// <param name="activity">The activity to log the solving.</param>
        /// <param name="event">The event name.</param>
        public static void PostEvent(Activity activity, string @event)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
            firebaseAnalytics.LogEvent(@event, new Bundle());
        }

        /// <summary>
        /// Records an event that no activity reports, in the crash log.
        /// </summary>
        /// <param name="event">The event text.</param>
        public static void OnEvent(string @event)
        {
            Crashlytics.Instance.Core.Log(@event);
        }

        /// <summary>
        /// Reports that app couldn't find solution.
        /// </summary>
        /// <param name="activity">The activity with statement.</param>
        public static void NoSolution(Activity activity)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
            firebaseAnalytics.LogEvent(NoSolutionEvent, new Bundle());
        }

        /// <summary>
        /// Reports that there is an error in solution.
        /// </summary>
        /// <param name="activity">The activity with statement.</param>
        public static void SolutionError(Activity activity)
        {
            var firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);
            firebaseAnalytics.LogEvent(SolutionErrorEvent, new Bundle());
        }

        /// <summary>
        /// Reports an exception.
        /// </summary>
        /// <param name="message">The message to report.</param>
        /// <param name="ex">The occurred exception.</param>
        public static void OnException(string message, Exception ex)
        {
            // Only the exception is logged; the message argument is not sent.
            Crashlytics.Instance.Core.LogException(Java.Lang.Throwable.FromException(ex));
        }
    }
}
