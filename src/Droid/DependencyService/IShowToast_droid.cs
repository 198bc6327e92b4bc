using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.IShowToast_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// A short toast on the activity that set up Forms. A toast can only be shown from the UI
    /// thread, so a call from another thread is posted there.
    /// </summary>
    class IShowToast_droid : IShowToast
    {
        public void ShowToast(string message)
        {
            Activity activity = (Activity)Xamarin.Forms.Forms.Context;
            activity.RunOnUiThread(() =>
            {
                Toast.MakeText(activity, message, ToastLength.Short).Show();
            });
        }
    }
}
