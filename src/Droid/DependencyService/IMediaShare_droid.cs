using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.IMediaShare_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// Sharing opens the system share sheet with the text; a link opens in the browser. Both leave
    /// the app to another one, started from Forms.Context.
    /// </summary>
    class IMediaShare_droid : IMediaShare
    {
        public void shareContent(string shareText)
        {
            Intent intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, shareText);

            Intent chooser = Intent.CreateChooser(intent, "Share via");
            chooser.AddFlags(ActivityFlags.NewTask);
            Xamarin.Forms.Forms.Context.StartActivity(chooser);
        }

        public void openBrowser(string url)
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.AddFlags(ActivityFlags.NewTask);
            Xamarin.Forms.Forms.Context.StartActivity(intent);
        }
    }
}
