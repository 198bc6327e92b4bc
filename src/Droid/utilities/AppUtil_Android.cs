/*
 * Static helpers that collect device and app details. They return the FCM token stored in the
 * TorteTra preferences, the device ID from the DeviceInfo plugin, the app's version name from the
 * package manager, and the first account name that looks like an email address.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Plugin.DeviceInfo;
using Android;
using Android.Accounts;
using Android.Util;
using Java.Util.Regex;

namespace TorteTra.Droid.utilities
{
    public class AppUtil_Android
    {

        public static string getFcmToken(Context context)
        {
            SharedPreferencesUtil prefs = new SharedPreferencesUtil(context);
            
            return prefs.getFcmToken();
        }

        public static string getDeviceId(Context context)
        {
            return CrossDeviceInfo.Current.Id;
        }

        public static string getVersionName(Context context)
        {
            // Flag 0 asks for the basic package info, which already includes VersionName.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

        }

        public static string getPrimaryEmail(Context context)
        {
            Pattern emailPattern = Patterns.EmailAddress;

            var accounts = AccountManager.Get(context).GetAccounts();

            // Accounts are checked in the order AccountManager returns them, and the first name
            // matching the email pattern wins.
            foreach (var account in accounts)
            {
                if (emailPattern.Matcher(account.Name).Matches())
                {
                    return account.Name;
                }

            }
            // An empty string means that no visible account name matched.
            return "";
        }

        public AppUtil_Android()
        {
        }

    }
}
