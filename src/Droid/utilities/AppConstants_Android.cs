namespace TorteTra.Droid.utilities
{
    public class AppConstants_Android
    {
        /// <summary>
        /// Base address for the API; endpoint URLs are built by appending a path to it.
        /// </summary>
        public static string URL_BASE = "http://newsportal.example/api/";


        public static string URL_ANDROID_FCM = URL_BASE + "customer";






        public AppConstants_Android()
        {
        }

        public static string FCM_TOKEN = "token";

        /// <summary>
        /// Keys in the "TorteTra" preferences file; the sending key is internal to this assembly.
        /// </summary>
        public static string IS_FCM_TOKEN_SENT_TO_SERVER = "is_fcm_token_sent";
        internal static string IS_FCM_TOKEN_SENDING_TO_SERVER = "is_fcm_token_sending";

    }

}
