// Stand-in for an Android phone: the handle that the stand-in device (stubs/Device) and the tests use
// to drive the phone that runs the app. Not part of Android's API.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;

namespace Android.StandIn
{
    public static class Phone
    {
        /// <summary>
        /// Boots the phone: starts the main looper thread with its SynchronizationContext, points the
        /// app's files folder at dataDir (HOME=dataDir, dataDir/Documents created, so
        /// Environment.SpecialFolder.Personal is dataDir/Documents) and keeps shared preferences
        /// under dataDir. app is the assembly holding the activities and services.
        /// </summary>
        public static void Boot(string dataDir, Assembly app) => throw new NotImplementedException();

        /// <summary>Ends the looper and clears every state, so that a test can boot again.</summary>
        public static void Shutdown() => throw new NotImplementedException();

        /// <summary>Starts the activity marked [Activity(MainLauncher = true)].</summary>
        public static void LaunchMainActivity() => throw new NotImplementedException();

        /// <summary>Runs on the main looper and waits for it; exceptions are rethrown.</summary>
        public static void RunOnMain(Action action) => throw new NotImplementedException();

        public static T RunOnMain<T>(Func<T> func) => throw new NotImplementedException();

        /// <summary>
        /// Waits until the main queue is empty, no asynchronous operation counted by the main
        /// SynchronizationContext is pending (BackgroundWorker, async void) and it stayed so for a
        /// short quiet window. Delayed timer messages (Device.StartTimer) do not count. False when
        /// max passed first.
        /// </summary>
        public static bool WaitIdle(TimeSpan max) => throw new NotImplementedException();

        /// <summary>Connectivity; true by default.</summary>
        public static bool NetworkAvailable { get; set; } = true;

        /// <summary>Granted permissions; READ_PHONE_STATE and GET_ACCOUNTS by default.</summary>
        public static ISet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>Account names on the phone; "reader@example.com" by default.</summary>
        public static IList<string> Accounts { get; } = new List<string>();

        /// <summary>The top activity that is not finished, or null once the app has left.</summary>
        public static Activity CurrentActivity => throw new NotImplementedException();

        /// <summary>The application that the top activity loaded through LoadApplication, or null.</summary>
        public static Xamarin.Forms.Application CurrentApplication => throw new NotImplementedException();

        /// <summary>The back key: the top activity's OnBackPressed.</summary>
        public static void Back() => throw new NotImplementedException();

        /// <summary>The home key: the top activity pauses and stops (the Forms app sleeps).</summary>
        public static void Home() => throw new NotImplementedException();

        /// <summary>Back to the app: the top activity restarts and resumes (the Forms app resumes).</summary>
        public static void Resume() => throw new NotImplementedException();

        /// <summary>Firebase gives a new token: the app's FirebaseInstanceIdService gets OnTokenRefresh.</summary>
        public static void RefreshToken(string token) => throw new NotImplementedException();

        /// <summary>A push message with this data: the app's FirebaseMessagingService gets OnMessageReceived.</summary>
        public static void Push(IDictionary<string, string> data) => throw new NotImplementedException();

        /// <summary>Notifications shown, in order; one with the same id replaces the earlier one.</summary>
        public static IReadOnlyList<Notification> Notifications => throw new NotImplementedException();

        /// <summary>Taps notification index: sends its content intent.</summary>
        public static void OpenNotification(int index) => throw new NotImplementedException();

        /// <summary>The message of the progress dialog now showing, or null.</summary>
        public static string ProgressDialogMessage => throw new NotImplementedException();

        /// <summary>
        /// What the phone shows outside the app's page, as it happens: "toast: TEXT",
        /// "notification N: TITLE | TEXT", "browser: URL", "share: TEXT", "app closed".
        /// </summary>
        public static event Action<string> Event;

        /// <summary>The same events, recorded since Boot.</summary>
        public static IList<string> Events { get; } = new List<string>();
    }
}
