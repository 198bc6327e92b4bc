/*
 * Static front for the platform ISharePrefs, resolved through DependencyService on each call. The
 * FCM token and its sent-to-server flag are stored under keys from AppConstants, which are passed
 * with each call, so a getter reads what its setter wrote only while those constants stay the
 * same. The notification setting calls pass no key. Nothing is cached in this class.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public class SharedPrefsHelper
    {
        public SharedPrefsHelper()
        {
        }

        public static void storeFcmToken(string token)
        {
            DependencyService.Get<ISharePrefs>().storeFcmToken(token, AppConstants.FCM_TOKEN);
        }

        public static string getFcmToken()
        {
          return DependencyService.Get<ISharePrefs>().getFcmToken(AppConstants.FCM_TOKEN);
        }

        public static void setFcmTokenSentToServer(bool flag)
        {
            DependencyService.Get<ISharePrefs>().setFcmTokenSentToServer(flag, AppConstants.IS_FCM_TOKEN_SENT_TO_SERVER);
        }

        public static bool isFcmTokenSentToServer()
        {
            return DependencyService.Get<ISharePrefs>().isFcmTokenSentToServer(AppConstants.IS_FCM_TOKEN_SENT_TO_SERVER);
        }

        public static void setNotificationSetting(bool isTrue)
        {
            DependencyService.Get<ISharePrefs>().setNotificationSetting(isTrue);
        }

        public static bool getNotificationSetting()
        {
            return DependencyService.Get<ISharePrefs>().getNotificationSetting();
        }
    }
}
