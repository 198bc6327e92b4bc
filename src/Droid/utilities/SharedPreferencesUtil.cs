/*
 * Wraps the private "TorteTra" preferences file. It holds the FCM token string, int flags for the
 * sent and sending states (0 when never written), and a read-only notification setting that
 * defaults to true. One editor is created in the constructor and reused. The token write uses
 * Apply, while the flag writes use Commit, which finishes the disk write before returning.
 */
using System;
using Android.Content;

namespace TorteTra.Droid.utilities
{
    public class SharedPreferencesUtil
    {
        ISharedPreferences prefs;
        ISharedPreferencesEditor editor;

        string KEY_NOTIFICATION_SETTING = "key_notification_setting";

        public SharedPreferencesUtil(Context context)
        {
            this.prefs = context.GetSharedPreferences("TorteTra", FileCreationMode.Private);
            this.editor = prefs.Edit();
        }

        public string getFcmToken()
        {
            // Returns null until a token has been stored.
            return prefs.GetString(AppConstants_Android.FCM_TOKEN, null);
        }

        public void storeFcmToken(string token)
        {
            editor.PutString(AppConstants_Android.FCM_TOKEN, token);
            editor.Apply();
        }

     

        public int isFcmTokenSentToServer()
        {
            // 0, the default, means not sent. FirebaseInstanceIdService writes 0 whenever the
            // token is refreshed.
            return prefs.GetInt(AppConstants_Android.IS_FCM_TOKEN_SENT_TO_SERVER, 0);
        }

        public void setFcmTokenSentToServer(int flag)
        {
            // Commit is synchronous, so the flag is on disk before the caller goes on.
            editor.PutInt(AppConstants_Android.IS_FCM_TOKEN_SENT_TO_SERVER, flag).Commit();
        }

        public void setFcmTokenSendingToServer(int flag)
        {
            editor.PutInt(AppConstants_Android.IS_FCM_TOKEN_SENDING_TO_SERVER, flag);
            editor.Commit();
        }

        public int isFcmTokenSendingToServer()
        {
            // Returns 0 when the sending flag was never written.
            return prefs.GetInt(AppConstants_Android.IS_FCM_TOKEN_SENDING_TO_SERVER, 0);
        }

        public Boolean getNotificationSetting()
        {
            // Reads the same key as ISharedPrefs_droid, so a value stored through that class is
            // seen here.
            return prefs.GetBoolean(KEY_NOTIFICATION_SETTING, true);
        }
    }
}
