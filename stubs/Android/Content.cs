// Stand-in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res:
// contexts, intents, shared preferences, the package manager and resources, served by the phone
// stand-in (Android.StandIn.Phone).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";

        public virtual string PackageName => Phone.packageName;

        public virtual PackageManager PackageManager => new PackageManager();

        public virtual Resources Resources => Resources.Shared;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(name);
        }

        /// <summary>The system services the app asks for; others are null, as for an unknown name.</summary>
        public virtual object GetSystemService(string name)
        {
            return name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            Phone.startActivity(intent);
        }
    }

    /// <summary>
    /// Android's ContextWrapper forwards every call to a base context given to its constructor;
    /// here there is no base, and every call goes to Context's own members.
    /// </summary>
    public class ContextWrapper : Context
    {
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        ExcludeFromRecents = 0x00800000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is ignored here, while Android takes the package for the component name from
        /// it, so only the class is recorded.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Component = other.Component;
            Flags = other.Flags;
            categories.AddRange(other.categories);
            ReplaceExtras(other);
        }

        internal string Action { get; set; }

        internal Android.Net.Uri Data { get; set; }

        internal string Type { get; set; }

        internal ActivityFlags Flags { get; set; }

        /// <summary>The activity class an explicit intent names (Android keeps a ComponentName).</summary>
        internal Type Component { get; set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        internal Intent PutExtra(string name, Intent value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as string : null;
        }

        internal Intent GetIntentExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as Intent : null;
        }

        internal void ReplaceExtras(Intent src)
        {
            extras.Clear();
            foreach (var pair in src.extras)
            {
                extras[pair.Key] = pair.Value;
            }
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        /// <summary>Android's filterEquals: same action, data, type, target and categories; extras do not count.</summary>
        internal bool FilterEquals(Intent other)
        {
            return other != null && Action == other.Action && Equals(Data?.ToString(), other.Data?.ToString())
                && Type == other.Type && Component == other.Component
                && new HashSet<string>(categories).SetEquals(other.categories);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>Only the app itself is installed; its versionName comes from the app assembly's version.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Phone.packageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { VersionName = Phone.versionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources Shared = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics => Phone.displayMetrics;
    }
}
