/*
 * Reacts when Firebase issues a new instance-ID token. It marks the token unsent, stores it, and
 * subscribes to the "news" topic. Upload through RegisterFcm starts only when both phone-state and
 * accounts permissions are granted. If either is missing, the new token stays stored with its sent
 * flag at 0.
 */
using Android.App;
using Firebase.Iid;
using TorteTra.Droid.utilities;
using Android;
using Android.Support.V4.Content;
using Firebase.Messaging;

namespace TorteTra.Droid.FCM
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]

    public class FirebaseInstanceIdService_Android : FirebaseInstanceIdService
    { 
        private const string TAG = "FirebaseInstanceIdService";

        public override void OnTokenRefresh()
        {
            SharedPreferencesUtil prefUtil = new SharedPreferencesUtil(this);
            // Reset before the new token is stored so nothing reads the fresh token as already
            // sent.
            prefUtil.setFcmTokenSentToServer(0);
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            AppLog.writeLog(TAG, "Refreshed token: " + refreshedToken);

            FirebaseMessaging.Instance.SubscribeToTopic("news");
            prefUtil.storeFcmToken(refreshedToken);
            // Both checks must pass. If one is refused, the upload is skipped here and the stored
            // flag stays 0.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadPhoneState) == (int)Android.Content.PM.Permission.Granted
                 && ContextCompat.CheckSelfPermission(this, Manifest.Permission.GetAccounts) == (int)Android.Content.PM.Permission.Granted)
            {
                new FCM.RegisterFcm().sendTokenToServer(this);
            }
        }
    }
}
