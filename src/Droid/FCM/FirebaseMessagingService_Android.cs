/*
 * Turns incoming FCM data messages into system notifications that open NewsDetailActivity for one
 * news item. OnMessageReceived first checks the stored notification setting, which defaults to on.
 * It then passes the payload's "message" entry, a JSON string, to SendNotification. That method
 * deserializes the JSON into NotificationResponse and builds a notification with the title, text,
 * send time, default sound and tap action. Any error while parsing or building is logged, and no
 * notification is shown.
 */
using System;
using Firebase.Messaging;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Graphics;
using Android.OS;
using Firebase.Iid;
using TorteTra.Droid.utilities;
using TorteTra.Droid.model;
using Newtonsoft.Json;


namespace TorteTra.Droid.FCM
{

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingService_Android : FirebaseMessagingService
    {
        private const string TAG = "FirebaseMessagingService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            AppLog.writeLog(TAG, "From: " + message.From);

            SharedPreferencesUtil prefUtil = new SharedPreferencesUtil(this);

            if (prefUtil.getNotificationSetting())
            {
                // The payload must carry a "message" entry that holds the NotificationResponse
                // JSON.
                SendNotification(message.Data["message"]);
            }
        }

        //Create and show a simple notification containing the received FCM message.
        private void SendNotification(string message)
        {
            NotificationResponse notificationResponse = null;
            try
            {
                notificationResponse = JsonConvert.DeserializeObject<NotificationResponse>(message);

                // DeserializeObject can return null, for example for the JSON text null. In that
                // case nothing is shown.
                if (notificationResponse != null)
                {

                    Intent intent = new Intent(this, typeof(NewsDetailActivity));
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.PutExtra("newsId", notificationResponse.newsId);
                    // Each alert gets its own PendingIntent; one that replaces an alert with the
                    // same notificationId takes its newsId extra.
                    PendingIntent pendingIntent = PendingIntent.GetActivity(this, notificationResponse.notificationId, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                    // send_date is parsed with Convert.ToDateTime, and a value without a time zone
                    // is treated as local time before it is converted to UTC.
                    DateTime dtSend = System.TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(notificationResponse.send_date));
                    // Gives the number of seconds from DateTime.MinValue to 1970-01-01, which is
                    // the offset between .NET ticks and the Unix epoch.
                    var epochSeconds = (new DateTime(1970, 1, 1) - DateTime.MinValue).TotalSeconds;
                    // Turns the UTC time into Unix milliseconds, as SetWhen expects. For example,
                    // 1970-01-01 00:00:01 UTC becomes 1 s = 10,000,000 ticks, and 10,000,000 /
                    // 10,000 gives 1000 ms.
                    long javaTime = (dtSend.AddSeconds(-epochSeconds).Ticks) / TimeSpan.TicksPerMillisecond;

                    var notificationBuilder = new Notification.Builder(this)
                    .SetContentTitle(notificationResponse.title)
                    .SetContentText(notificationResponse.message)
                    .SetAutoCancel(true)
                    .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_toolbar_logo))
                    .SetWhen(javaTime)
                    .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                    .SetContentIntent(pendingIntent);

                    // API 21 and later get the dedicated status-bar icon. Older versions reuse the
                    // toolbar logo.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        notificationBuilder.SetSmallIcon(Resource.Drawable.ic_status_bar_icon);
                    }
                    else
                    {
                        notificationBuilder.SetSmallIcon(Resource.Drawable.ic_toolbar_logo);
                    }


                    var notificationManager = NotificationManager.FromContext(this);

                    // notificationId is also the notification's id, so a second message with the
                    // same id replaces the alert already shown.
                    notificationManager.Notify(notificationResponse.notificationId, notificationBuilder.Build());
                }
            }
            catch (Exception ex)
            {
                // Catches bad JSON, unparseable dates and build failures alike. The message is
                // only logged.
                AppLog.writeLog(TAG, "Exception::" + ex.Message);
            }
        }
    }
}
