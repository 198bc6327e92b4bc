// Stand-in for the Android support library (Android.Support.V4.Content, .Content.Res, .App):
// permission checks and requests answered from Phone.GrantedPermissions.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>(int)Permission.Granted when the phone grants it, else (int)Permission.Denied.</summary>
        public static int CheckSelfPermission(Context context, string permission)
        {
            return (int)(Phone.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied);
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    /// <summary>Present because RegisterFcm imports this namespace; nothing uses it.</summary>
    public static class ResourcesCompat
    {
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return false;
        }

        /// <summary>
        /// The phone asks nobody: it answers at once, in a later main-thread message, with what
        /// Phone.GrantedPermissions holds.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                results[i] = Phone.GrantedPermissions.Contains(permissions[i]) ? Permission.Granted : Permission.Denied;
            }
            Phone.looper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
