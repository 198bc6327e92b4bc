/*
 * Asks the platform INetworkConnectionListener, resolved on each call, whether a network is
 * available.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public static class NetworkConnectionHelper
    {
        public static bool isNetworkAvailable()
        {
            return DependencyService.Get<INetworkConnectionListener>().isNetworkAvailable();
        }
    }
}
