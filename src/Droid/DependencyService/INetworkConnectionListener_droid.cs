using TorteTra.Droid.FCM;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.INetworkConnectionListener_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// Uses the same test as RegisterFcm: an active network that is connected or connecting.
    /// </summary>
    class INetworkConnectionListener_droid : INetworkConnectionListener
    {
        public bool isNetworkAvailable()
        {
            return new RegisterFcm().isNetworkAvailable(Xamarin.Forms.Forms.Context);
        }
    }
}
