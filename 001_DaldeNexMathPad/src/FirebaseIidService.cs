/*
 * Android service that receives Firebase instance-ID events. When the token is refreshed, it reads
 * the current token, logs it at debug level and sends it to the server through the shared API
 * client. Any exception is reported to Analytics and not rethrown.
 */
using System;
using Android.App;
using Android.Util;
using DaldeNex.MathPad.Droid;
using Firebase.Iid;

namespace DaldeNex.MathPad
{
    [Service(Exported = true, Enabled = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIidService : FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
            try
            {
                var refreshedToken = FirebaseInstanceId.Instance.Token;
                Log.Debug(nameof(FirebaseIidService), "Refreshed token: " + refreshedToken);
                SendRegistrationToServer(refreshedToken);
            }
            catch (Exception e)
            {
                Analytics.OnException("Firebase. OnTokenRefresh failed.", e);
            }
        }

        void SendRegistrationToServer(string token)
        {
            Global.Api.SetFirebaseToken(token);
        }
    }
}
