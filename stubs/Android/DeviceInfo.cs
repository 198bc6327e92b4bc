// Stand-in for Xam.Plugin.DeviceInfo (Plugin.DeviceInfo): the device id, kept with the phone's data.
using Android.StandIn;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        /// <summary>An id that stays the same for this phone.</summary>
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static Abstractions.IDeviceInfo Current { get; } = new DeviceInfoImplementation();

        private sealed class DeviceInfoImplementation : Abstractions.IDeviceInfo
        {
            public string Id => Phone.deviceId;
        }
    }
}
