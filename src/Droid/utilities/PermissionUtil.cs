/*
 * Stores and reads two booleans that record whether the user chose never to be asked again for the
 * phone-state and accounts permissions. Every call opens the default preferences afresh, so
 * nothing is cached between calls. SplashActivity writes a flag after a denial and reads it to
 * choose between requesting again and sending the user to the app settings. Both flags read false
 * until a denial is recorded.
 */
using Android.Content;
using Android.OS;
using Android;
using Android.Preferences;

namespace TorteTra.Droid.utilities
{
    /// <summary>
    /// Never-ask-again flags are kept in the default shared preferences, not in the "TorteTra" file
    /// used by SharedPreferencesUtil.
    /// </summary>
    public class PermissionUtil
    {
        public static int REQUEST_CODE_READ_PHONE_STATE = 9001;

        private static string KEY_READ_PHONE_STATE_PERMISSION = "key_read_phone_state_permission";
        private static string KEY_GET_ACCOUNTS_PERMISSION = "key_get_accounts_permission";

        public PermissionUtil()
        {
        }

        public static void setIfUserCheckedNeverAskAgainForReadPhoneStatePermission(Context pContext, bool pChecked)
        {
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(pContext);
            ISharedPreferencesEditor editor = preferences.Edit();

            editor.PutBoolean(KEY_READ_PHONE_STATE_PERMISSION, pChecked);
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background, so a get that follows sees the new value.
            editor.Apply();
        }

        public static bool getIfUserCheckedNeverAskAgainForReadPhoneStatePermission(Context pContext)
        {
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(pContext);

            // A flag that was never written reads false, so the permission is treated as still
            // requestable.
            return preferences.GetBoolean(KEY_READ_PHONE_STATE_PERMISSION, false);
        }


        public static void setIfUserCheckedNeverAskAgainForGetAccountsPermission(Context pContext, bool pChecked)
        {
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(pContext);
            ISharedPreferencesEditor editor = preferences.Edit();

            editor.PutBoolean(KEY_GET_ACCOUNTS_PERMISSION, pChecked);
            editor.Apply();
        }

        public static bool getIfUserCheckedNeverAskAgainForGetAccountsPermission(Context pContext)
        {
            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(pContext);

            return preferences.GetBoolean(KEY_GET_ACCOUNTS_PERMISSION, false);
        }
    }
}
