/*
 * Static shortcuts to the platform IMediaShare, resolved on each call: one hands text to a share
 * action, the other opens a URL in a browser.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public class ShareContentHelper
    {
        public ShareContentHelper()
        {
        }

        public static void ShareContent(string shareText)
        {
            DependencyService.Get<IMediaShare>().shareContent(shareText);
        }
        public static void OpenInBrowser(string url)
        {
            DependencyService.Get<IMediaShare>().openBrowser(url);
        }
    }
}
