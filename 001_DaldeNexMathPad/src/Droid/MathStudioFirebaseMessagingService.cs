/*
 * Turns each incoming Firebase Cloud Messaging message that carries a notification part into a
 * system notification: OnMessageReceived passes the body to SendNotification, which shows it under
 * a fixed title with a tap action that opens MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;

namespace DaldeNex.MathPad.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MathStudioFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only the notification payload's body is used; data-only messages have no
            // notification part and show nothing.
            var notification = message.GetNotification();
            if (notification != null)
            {
                SendNotification(notification.Body);
            }
        }

        void SendNotification(string messageBody)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop brings an existing MainActivity forward and removes activities above it
            // instead of stacking a second copy.
            intent.AddFlags(ActivityFlags.ClearTop);
            // OneShot lets this pending intent be used only once, which fits an auto-cancelling
            // notification tapped at most once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_popup_reminder)
                .SetContentTitle("FCM Message")
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notficationManager =  NotificationManager.FromContext(this);
            // The fixed id 0 means a new message replaces the notification already shown instead
            // of adding another one.
            notficationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
