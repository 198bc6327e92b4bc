// Stand-in for Mono.Android's Android.OS, Android.Runtime, Android.Manifest, Android.Provider,
// Android.Annotation and Android.Views, as far as the Droid head names them.
using System;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}

namespace Android.OS
{
    /// <summary>Saved instance state; the phone never saves any, so activities get null.</summary>
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 8.0.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose int values the binding turned into an enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>On a phone this fixes library resource ids at start; the ids here are final already.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Annotation
{
    /// <summary>Present because SplashActivity imports Android.Annotation; nothing uses it.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    /// <summary>Present because SplashActivity imports Android.Views; nothing uses it.</summary>
    public class View
    {
    }
}
