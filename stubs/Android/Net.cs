// Stand-in for Mono.Android's Android.Net (Uri, ConnectivityManager, NetworkInfo), Android.Accounts,
// Android.Util (Patterns, DisplayMetrics), Java.Util.Regex, Android.Graphics, Android.Media and
// Android.Widget (Toast), answering from the phone stand-in's state.
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class NetworkInfo
    {
        /// <summary>
        /// Always true in this stub; on Android the value follows the network's real state. Here
        /// only ConnectivityManager's null reflects a missing network.
        /// </summary>
        public bool IsConnectedOrConnecting => true;
    }

    public class ConnectivityManager
    {
        /// <summary>Null when the phone has no network, as on Android.</summary>
        public NetworkInfo ActiveNetworkInfo => Phone.NetworkAvailable ? new NetworkInfo() : null;
    }
}

namespace Android.Accounts
{
    public class Account
    {
        internal Account(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class AccountManager
    {
        private AccountManager()
        {
        }

        public static AccountManager Get(Context context)
        {
            return new AccountManager();
        }

        /// <summary>The phone's accounts; none without GET_ACCOUNTS, as on Android before 8.0's rules.</summary>
        public Account[] GetAccounts()
        {
            if (!Phone.GrantedPermissions.Contains(Android.Manifest.Permission.GetAccounts))
            {
                return new Account[0];
            }
            return Phone.Accounts.Select(name => new Account(name)).ToArray();
        }
    }
}

namespace Java.Util.Regex
{
    /// <summary>A Java regular expression, run by .NET's Regex (the patterns used are in their common subset).</summary>
    public sealed class Pattern
    {
        private readonly System.Text.RegularExpressions.Regex whole;

        private Pattern(string regex)
        {
            whole = new System.Text.RegularExpressions.Regex(@"\A(?:" + toDotNet(regex) + @")\z");
        }

        /// <summary>Java lets any non-alphanumeric character be escaped; .NET refuses "\_".</summary>
        private static string toDotNet(string regex)
        {
            return regex.Replace("\\_", "_");
        }

        public static Pattern Compile(string regex)
        {
            return new Pattern(regex);
        }

        public Matcher Matcher(string input)
        {
            return new Matcher(whole, input);
        }
    }

    public sealed class Matcher
    {
        private readonly System.Text.RegularExpressions.Regex whole;
        private readonly string input;

        internal Matcher(System.Text.RegularExpressions.Regex whole, string input)
        {
            this.whole = whole;
            this.input = input;
        }

        /// <summary>True when the whole input matches.</summary>
        public bool Matches()
        {
            return whole.IsMatch(input);
        }
    }
}

namespace Android.Util
{
    public static class Patterns
    {
        /// <summary>Android's EMAIL_ADDRESS pattern.</summary>
        public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(
            "[a-zA-Z0-9\\+\\.\\_\\%\\-\\+]{1,256}\\@[a-zA-Z0-9][a-zA-Z0-9\\-]{0,64}(\\.[a-zA-Z0-9][a-zA-Z0-9\\-]{0,25})+");
    }

    public class DisplayMetrics
    {
        public int WidthPixels { get; internal set; }

        public int HeightPixels { get; internal set; }

        /// <summary>Pixels per dp.</summary>
        public float Density { get; internal set; }
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        internal Bitmap(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id)
        {
            // Decodes nothing and ignores res: the Bitmap only keeps the id, whereas Android
            // decodes the image and gives null when it cannot.
            return new Bitmap(id);
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            // The type argument is ignored and this fixed notification-sound URI is returned,
            // unlike Android, which gives a URI for each ringtone type.
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0
    }

    public class Toast
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        /// <summary>Like Android, only from the main thread.</summary>
        public void Show()
        {
            if (!Phone.looper.IsCurrentThread)
            {
                throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");
            }
            Phone.emit("toast: " + text);
        }
    }
}
