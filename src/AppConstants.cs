/*
 * Holds two public static string constants, each a short lowercase identifier, and no other state.
 */
using Xamarin.Forms;

namespace TorteTra
{
    class AppConstants
    {
        public AppConstants()
        {
            
        }

        public static string FCM_TOKEN = "token";

        public static string IS_FCM_TOKEN_SENT_TO_SERVER = "is_fcm_token_sent";

    }
}
