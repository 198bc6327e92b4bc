/*
 * Shows a toast by forwarding the message to the platform IShowToast, resolved on each call.
 */
using Xamarin.Forms;
namespace TorteTra
{
    public class ShowToastHelper
    {
        public ShowToastHelper()
        {
        }

        public static void showToast(string message)
        {
            DependencyService.Get<IShowToast>().ShowToast(message);
        }
    }
}
