using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using FFImageLoading.Forms.Platform;
using CarouselView.FormsPlugin.Android;

namespace TorteTra.Droid
{
    /// <summary>
    /// Hosts the Forms App; SplashActivity starts it and finishes itself. Forms and the image and
    /// carousel renderers are set up before the App is made, because the App's constructor already
    /// asks the platform services for the network state.
    /// </summary>
    [Activity(Label = "TorteTra", Icon = "@drawable/ic_launcher", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        private static string TAG = "MainActivity";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            CarouselViewRenderer.Init();

            AppLog.writeLog(TAG, "Loading application");
            LoadApplication(new App());
        }
    }
}
