using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FFImageLoading.Forms.Platform;

namespace TorteTra.Droid
{
    /// <summary>
    /// Opened from a notification with the "newsId" extra. Loads that story and shows it in
    /// NewsContentPage, inside an application of its own whose main page is a NavigationPage; a
    /// failed load toasts and finishes. Nothing shows until the reply comes.
    /// </summary>
    [Activity(Label = "TorteTra", Icon = "@drawable/ic_launcher", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewsDetailActivity : FormsAppCompatActivity, IGetResponseListener
    {
        private static string TAG = "NewsDetailActivity";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);

            string newsId = Intent.GetStringExtra("newsId");
            AppLog.writeLog(TAG, "newsId: " + newsId);

            var structure = new HttpServerConnectorDto();
            structure.urlToConnect = ApiConstants.URL_NEWS_DETAIL + newsId;

            // The reply comes back through onFinished on this thread.
            var httpServerConnector = new GetResponseController(structure, this);
            httpServerConnector.connectWithServer();
        }

        public void onStarted()
        {
        }

        /// <summary>
        /// A story comes with status success and data; anything else, including the empty string of
        /// a failed request, is an error.
        /// </summary>
        public void onFinished(string response)
        {
            try
            {
                NewsDetailResponse newsDetailResponse = JsonConvert.DeserializeObject<NewsDetailResponse>(response);
                if (newsDetailResponse != null && newsDetailResponse.status.ToLower().Equals("success") && newsDetailResponse.data != null)
                {
                    // No list of related stories and no category title come with a notification, so
                    // the page gets an empty list and, as from the dashboard, an empty title.
                    // The date is made readable as the list pages do before they open a story.
                    newsDetailResponse.data.created = DateConverter.getConvertedDate(newsDetailResponse.data.created);
                    var newsContentPage = new NewsContentPage(newsDetailResponse.data, new List<News>(), "");
                    LoadApplication(new Xamarin.Forms.Application
                    {
                        MainPage = new NavigationPage(newsContentPage)
                        {
                            BarBackgroundColor = Color.FromHex("1296AB"),
                            BarTextColor = Color.White
                        }
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::" + ex.Message);
            }

            Toast.MakeText(this, "Error loading news.", ToastLength.Short).Show();
            Finish();
        }
    }
}
