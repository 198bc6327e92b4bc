/*
 * Implements the shared ISharePrefs contract on Android, and the assembly attribute registers it
 * with the Xamarin.Forms dependency service so shared code can resolve it. Callers choose the keys
 * for the token and sent-flag methods, while the notification setting always uses one fixed key.
 * Every setter writes through one editor and calls Apply.
 */
using System;
using Xamarin.Forms;
using Android.Content;
using Android.Graphics;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.ISharedPrefs_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// Uses the same "TorteTra" file and notification key as SharedPreferencesUtil, so both read
    /// the same setting.
    /// </summary>
    class ISharedPrefs_droid : ISharePrefs
    {
        ISharedPreferences prefs;
        /// <summary>
        /// Created once in the constructor and reused by every setter, so each Put is followed by
        /// its own Apply.
        /// </summary>
        ISharedPreferencesEditor editor;
        
        string KEY_NOTIFICATION_SETTING = "key_notification_setting";

        public ISharedPrefs_droid()
        {
            // Reads the context from Xamarin.Forms, so Forms must already have a context when the
            // dependency service builds this object.
            this.prefs = Xamarin.Forms.Forms.Context.GetSharedPreferences("TorteTra", FileCreationMode.Private);
            this.editor = prefs.Edit();
            
        }

        public string getFcmToken(string key)
        {
            return prefs.GetString(key, null);
        }

        public void storeFcmToken(string token,string key)
        {
            editor.PutString(key, token);
            editor.Apply();
        }

        public bool isFcmTokenSentToServer(string key)
        {
            // Returns false for a key that was never written, so an unknown token counts as not
            // yet sent.
            return prefs.GetBoolean(key, false);
        }

        public void setFcmTokenSentToServer(bool flag,string key)
        {
            editor.PutBoolean(key, flag);
            editor.Apply();
        }

        public void setNotificationSetting(bool isTrue)
        {
            editor.PutBoolean(KEY_NOTIFICATION_SETTING, isTrue);
            editor.Apply();
        }

        public Boolean getNotificationSetting()
        {
            // Defaults to true, so notifications stay on until setNotificationSetting(false) has
            // been stored.
            return prefs.GetBoolean(KEY_NOTIFICATION_SETTING, true);
        }
    }
}
