namespace TorteTra
{
    public class ApiConstants
    {
        public ApiConstants()
        {
        }

        /// <summary>
        /// Every endpoint below is built from this base at type initialisation. Changing URL_BASE
        /// later does not update them.
        /// </summary>
        public static string URL_BASE = "http://news-portal.example/api/";

        // Get Latest news
        public static string URL_GET_LATEST_NEWS = URL_BASE + "getLatestnews";

        //Get Banner
        public static string URL_BANNER = URL_BASE + "getBanner";

        //Get Facebook
        public static string URL_FACEBOOK = URL_BASE + "getFacebook";

        //Get Twitter
        public static string URL_TWITTER = URL_BASE + "getTwitter";

        // Get News based on category
        public static string URL_CATEGORY_NEWS = URL_BASE + "getNews?offset={0}&catId={1}";

        // Get News detail
        public static string URL_NEWS_DETAIL = URL_BASE + "getNewsdetail?newsId=";

        // Get categories
        public static string URL_CATEGORY = URL_BASE + "getCategory";

        //Post FCM Id to server 
        public static string URL_IOS_FCM = "";

        //Post FCM Id to server
        public static string URL_ANDROID_FCM = URL_BASE + "customer";

    }
}
