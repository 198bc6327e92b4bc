// Stand-in for an Android phone: the handle that the stand-in device (stubs/Device) and the tests use
// to drive the phone that runs the app. Not part of Android's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;
using Newtonsoft.Json;
using Xamarin.Forms.Platform.Android;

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
        public static void Boot(string dataDir, Assembly app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            if (booted)
            {
                throw new InvalidOperationException("The phone is already booted; Shutdown first.");
            }
            Phone.dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(Phone.dataDir, "Documents"));
            previousHome = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", Phone.dataDir);

            appAssembly = app;
            packageName = app.GetName().Name.ToLowerInvariant();
            Version version = app.GetName().Version ?? new Version(1, 0);
            versionName = version.Major + "." + version.Minor;
            deviceId = readOrCreateDeviceId();
            readFirebaseState();

            NetworkAvailable = true;
            GrantedPermissions.Clear();
            GrantedPermissions.Add(Android.Manifest.Permission.ReadPhoneState);
            GrantedPermissions.Add(Android.Manifest.Permission.GetAccounts);
            Accounts.Clear();
            Accounts.Add("reader@example.com");
            lock (Events)
            {
                Events.Clear();
            }

            application = new Android.App.Application();
            workers = new WorkerSynchronizationContext();
            looper = new MainLooper();
            looper.AfterMessage = () => (CurrentActivity as FormsAppCompatActivity)?.syncPages();
            booted = true;
        }

        /// <summary>
        /// Ends the looper and clears every state, so that a test can boot again. Like pulling the
        /// battery: the activities get no lifecycle calls. Event handlers stay subscribed.
        /// </summary>
        public static void Shutdown()
        {
            if (!booted)
            {
                return;
            }
            booted = false;
            looper.Quit();
            lock (activities)
            {
                activities.Clear();
            }
            lock (notifications)
            {
                notifications.Clear();
            }
            lock (progressDialogs)
            {
                progressDialogs.Clear();
            }
            lock (pendingIntents)
            {
                pendingIntents.Clear();
            }
            lock (preferences)
            {
                preferences.Clear();
            }
            lock (topics)
            {
                topics.Clear();
            }
            lock (Events)
            {
                Events.Clear();
            }
            firebaseToken = null;
            Xamarin.Forms.Application.Current = null;
            Xamarin.Forms.Forms.reset();
            Environment.SetEnvironmentVariable("HOME", previousHome);
            appAssembly = null;
            dataDir = null;
        }

        /// <summary>
        /// Starts the activity marked [Activity(MainLauncher = true)]. When the app already has
        /// activities, it is brought back to the front instead, as the launcher icon does.
        /// </summary>
        public static void LaunchMainActivity()
        {
            requireBooted();
            Type launcher = appAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                throw new InvalidOperationException("No [Activity(MainLauncher = true)] in " + appAssembly.GetName().Name);
            }
            var intent = new Intent(application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            looper.Send(() =>
            {
                if (frontCandidate() != null)
                {
                    bringToFront();
                }
                else
                {
                    launch(intent);
                }
            });
        }

        /// <summary>Runs on the main looper and waits for it; exceptions are rethrown.</summary>
        public static void RunOnMain(Action action)
        {
            requireBooted();
            looper.Send(action);
        }

        public static T RunOnMain<T>(Func<T> func)
        {
            T result = default(T);
            RunOnMain(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Waits until the main queue is empty, no asynchronous operation counted by the main
        /// SynchronizationContext is pending (BackgroundWorker, async void) and it stayed so for a
        /// short quiet window. Delayed timer messages (Device.StartTimer) do not count. False when
        /// max passed first.
        /// Also counted as pending: tasks started from the main thread without a scheduler (such as
        /// the splash's delay, whose continuation comes back to the main thread), and the work that
        /// the services' threads started (the same operations, and posts to them).
        /// </summary>
        public static bool WaitIdle(TimeSpan max)
        {
            requireBooted();
            if (looper.IsCurrentThread)
            {
                throw new InvalidOperationException("WaitIdle on the main thread would wait for itself.");
            }
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TimeSpan? quietSince = null;
            while (clock.Elapsed < max)
            {
                if (looper.IsIdle && workers.IsIdle)
                {
                    quietSince = quietSince ?? clock.Elapsed;
                    if (clock.Elapsed - quietSince.Value >= quietWindow)
                    {
                        return true;
                    }
                }
                else
                {
                    quietSince = null;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>Connectivity; true by default.</summary>
        public static bool NetworkAvailable { get; set; } = true;

        /// <summary>Granted permissions; READ_PHONE_STATE and GET_ACCOUNTS by default.</summary>
        public static ISet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>Account names on the phone; "reader@example.com" by default.</summary>
        public static IList<string> Accounts { get; } = new List<string>();

        /// <summary>
        /// The top activity that is not finished, or null once the app has left. One that called
        /// Finish stays until the phone destroys it in the next main-thread message.
        /// </summary>
        public static Activity CurrentActivity => topActivity();

        /// <summary>The application that the top activity loaded through LoadApplication, or null.</summary>
        public static Xamarin.Forms.Application CurrentApplication => (CurrentActivity as FormsAppCompatActivity)?.LoadedApplication;

        /// <summary>
        /// The back key: the top activity's OnBackPressed. While a progress dialog shows, the key
        /// goes to the dialog instead: it closes a cancelable one and does nothing else.
        /// </summary>
        public static void Back()
        {
            requireBooted();
            looper.Send(() =>
            {
                Activity top = topActivity();
                if (top == null || top.State != LifecycleState.Resumed)
                {
                    return;
                }
                ProgressDialog dialog;
                lock (progressDialogs)
                {
                    dialog = progressDialogs.LastOrDefault();
                }
                if (dialog == null)
                {
                    top.OnBackPressed();
                }
                else if (dialog.Cancelable)
                {
                    dialog.Dismiss();
                }
            });
        }

        /// <summary>The home key: the top activity pauses and stops (the Forms app sleeps).</summary>
        public static void Home()
        {
            requireBooted();
            looper.Send(() =>
            {
                Activity top = topActivity();
                if (top != null && top.State == LifecycleState.Resumed)
                {
                    top.performPause();
                }
                if (top != null && top.State == LifecycleState.Paused)
                {
                    top.performStop();
                }
            });
        }

        /// <summary>Back to the app: the top activity restarts and resumes (the Forms app resumes).</summary>
        public static void Resume()
        {
            requireBooted();
            looper.Send(bringToFront);
        }

        /// <summary>Firebase gives a new token: the app's FirebaseInstanceIdService gets OnTokenRefresh.</summary>
        public static void RefreshToken(string token)
        {
            requireBooted();
            firebaseToken = token;
            saveFirebaseState();
            deliver(typeof(FirebaseInstanceIdService), FirebaseInstanceIdService.InstanceIdEvent,
                service => ((FirebaseInstanceIdService)service).OnTokenRefresh());
        }

        /// <summary>A push message with this data: the app's FirebaseMessagingService gets OnMessageReceived.</summary>
        public static void Push(IDictionary<string, string> data)
        {
            Push(data, DefaultSender);
        }

        /// <summary>The same, with the sender that RemoteMessage.From tells.</summary>
        public static void Push(IDictionary<string, string> data, string from)
        {
            requireBooted();
            var message = new RemoteMessage(from, new Dictionary<string, string>(data));
            deliver(typeof(FirebaseMessagingService), FirebaseMessagingService.MessagingEvent,
                service => ((FirebaseMessagingService)service).OnMessageReceived(message));
        }

        /// <summary>RemoteMessage.From of a push that names no sender: a Firebase sender id.</summary>
        public const string DefaultSender = "000000000000";

        /// <summary>Notifications shown, in order; one with the same id replaces the earlier one.</summary>
        public static IReadOnlyList<Notification> Notifications
        {
            get
            {
                lock (notifications)
                {
                    return notifications.ToArray();
                }
            }
        }

        /// <summary>
        /// Taps notification index: sends its content intent (the activity starts in a later
        /// main-thread message). An auto-cancel notification goes away. A pending intent that was
        /// cancelled (a OneShot one already sent) does nothing, as on Android.
        /// </summary>
        public static void OpenNotification(int index)
        {
            requireBooted();
            Notification notification;
            lock (notifications)
            {
                notification = notifications[index];
                if (notification.AutoCancel)
                {
                    notifications.RemoveAt(index);
                }
            }
            try
            {
                notification.ContentIntent?.Send();
            }
            catch (PendingIntent.CanceledException)
            {
                Console.Error.WriteLine("Phone: the notification's PendingIntent was canceled; nothing opens.");
            }
        }

        /// <summary>The message of the progress dialog now showing, or null.</summary>
        public static string ProgressDialogMessage
        {
            get
            {
                lock (progressDialogs)
                {
                    return progressDialogs.Count == 0 ? null : progressDialogs[progressDialogs.Count - 1].Message;
                }
            }
        }

        /// <summary>The Firebase topics the app subscribed to.</summary>
        public static IReadOnlyCollection<string> Topics
        {
            get
            {
                lock (topics)
                {
                    return topics.ToArray();
                }
            }
        }

        /// <summary>
        /// What the phone shows outside the app's page, as it happens: "toast: TEXT",
        /// "notification N: TITLE | TEXT", "browser: URL", "share: TEXT", "app closed".
        /// Also "dialog: MESSAGE" for an alert dialog, and "crash: TYPE: MESSAGE" for an exception
        /// that escaped the main thread or a service (the app would die on a phone).
        /// </summary>
        public static event Action<string> Event;

        /// <summary>The same events, recorded since Boot.</summary>
        public static IList<string> Events { get; } = new List<string>();

        // ---- the phone's state, for the stand-in's other classes ----

        private static bool booted;
        private static string previousHome;
        private static readonly TimeSpan quietWindow = TimeSpan.FromMilliseconds(100);
        private static readonly List<Activity> activities = new List<Activity>();
        private static readonly List<Notification> notifications = new List<Notification>();
        private static readonly List<ProgressDialog> progressDialogs = new List<ProgressDialog>();
        private static readonly Dictionary<string, PreferencesFile> preferences = new Dictionary<string, PreferencesFile>();
        private static readonly SortedSet<string> topics = new SortedSet<string>();

        internal static MainLooper looper;
        internal static WorkerSynchronizationContext workers;
        internal static string dataDir;
        internal static Assembly appAssembly;
        internal static Android.App.Application application;
        internal static string packageName;
        internal static string versionName;
        internal static string deviceId;
        internal static string firebaseToken;
        internal static readonly List<PendingIntent> pendingIntents = new List<PendingIntent>();
        internal static readonly DisplayMetrics displayMetrics = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };

        internal static void emit(string text)
        {
            lock (Events)
            {
                Events.Add(text);
            }
            Event?.Invoke(text);
        }

        internal static PreferencesFile preferencesFile(string name)
        {
            requireBooted();
            lock (preferences)
            {
                if (!preferences.TryGetValue(name, out PreferencesFile file))
                {
                    file = new PreferencesFile(Path.Combine(dataDir, "shared_prefs", name + ".json"));
                    preferences[name] = file;
                }
                return file;
            }
        }

        /// <summary>
        /// An explicit intent starts its activity in a later main-thread message. An implicit one
        /// goes to another app: ACTION_VIEW to the browser, ACTION_SEND (or a chooser of it) to the
        /// share sheet; nothing else is installed.
        /// </summary>
        internal static void startActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                looper.Post(() => launch(intent));
                return;
            }
            Intent target = intent.Action == Intent.ActionChooser ? intent.GetIntentExtra(Intent.ExtraIntent) : intent;
            if (target?.Action == Intent.ActionView)
            {
                emit("browser: " + target.Data);
            }
            else if (target?.Action == Intent.ActionSend)
            {
                emit("share: " + target.GetStringExtra(Intent.ExtraText));
            }
            else
            {
                throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + target?.Action + " dat=" + target?.Data + " }");
            }
        }

        internal static void notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (notifications)
            {
                int index = notifications.FindIndex(n => n.Id == id);
                if (index >= 0)
                {
                    notifications[index] = notification;
                }
                else
                {
                    notifications.Add(notification);
                }
            }
            emit("notification " + id + ": " + notification.Title + " | " + notification.Text);
        }

        internal static void progressDialogShown(ProgressDialog dialog, bool shown)
        {
            lock (progressDialogs)
            {
                progressDialogs.Remove(dialog);
                if (shown)
                {
                    progressDialogs.Add(dialog);
                }
            }
        }

        internal static void subscribe(string topic)
        {
            lock (topics)
            {
                topics.Add(topic);
            }
            saveFirebaseState();
        }

        /// <summary>On the looper: pause the one in front, create the new one, stop the old one.</summary>
        private static void launch(Intent intent)
        {
            if (!typeof(Activity).IsAssignableFrom(intent.Component))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component);
            }
            Activity previous;
            lock (activities)
            {
                previous = activities.LastOrDefault(a => a.State == LifecycleState.Resumed);
            }
            if (previous != null)
            {
                previous.performPause();
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            lock (activities)
            {
                activities.Add(activity);
            }
            activity.performCreate();
            if (!activity.IsFinishing)
            {
                activity.performStart();
                activity.performResume();
            }
            if (previous != null && previous.State == LifecycleState.Paused)
            {
                previous.performStop();
            }
        }

        /// <summary>On the looper: the finished one leaves, the one below comes back if it was in front.</summary>
        internal static void finishActivity(Activity activity)
        {
            lock (activities)
            {
                if (!activities.Contains(activity))
                {
                    return;
                }
            }
            bool wasInFront = activity.State == LifecycleState.Resumed;
            if (wasInFront)
            {
                activity.performPause();
            }
            int left;
            lock (activities)
            {
                activities.Remove(activity);
                left = activities.Count;
            }
            if (wasInFront)
            {
                bringToFront();
            }
            if (activity.State == LifecycleState.Started || activity.State == LifecycleState.Paused)
            {
                activity.performStop();
            }
            activity.performDestroy();
            lock (progressDialogs)
            {
                progressDialogs.RemoveAll(d => d.Owner == activity);
            }
            if (left == 0)
            {
                emit("app closed");
            }
        }

        internal static void finishAll()
        {
            List<Activity> all;
            lock (activities)
            {
                all = activities.ToList();
            }
            foreach (Activity activity in all)
            {
                activity.Finish();
            }
        }

        private static void bringToFront()
        {
            Activity top = frontCandidate();
            if (top == null)
            {
                return;
            }
            if (top.State == LifecycleState.Stopped)
            {
                top.performRestart();
                top.performStart();
            }
            if (top.State == LifecycleState.Started || top.State == LifecycleState.Paused)
            {
                top.performResume();
            }
        }

        /// <summary>The last one started that is not destroyed yet (it may be finishing).</summary>
        private static Activity topActivity()
        {
            lock (activities)
            {
                return activities.LastOrDefault();
            }
        }

        /// <summary>The one that comes to the front: the last one started that is not finishing.</summary>
        private static Activity frontCandidate()
        {
            lock (activities)
            {
                return activities.LastOrDefault(a => !a.IsFinishing);
            }
        }

        /// <summary>Each [Service] of the app with a matching intent filter gets the call on a service thread.</summary>
        private static void deliver(Type baseType, string action, Action<Service> call)
        {
            IEnumerable<Type> services = appAssembly.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
            foreach (Type type in services)
            {
                workers.Run(() =>
                {
                    var service = (Service)Activator.CreateInstance(type);
                    service.OnCreate();
                    try
                    {
                        call(service);
                    }
                    finally
                    {
                        service.OnDestroy();
                    }
                });
            }
        }

        private static void requireBooted()
        {
            if (!booted)
            {
                throw new InvalidOperationException("The phone is not booted.");
            }
        }

        private static string readOrCreateDeviceId()
        {
            string path = Path.Combine(dataDir, "device_id");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
            }
            return File.ReadAllText(path).Trim();
        }

        private sealed class FirebaseState
        {
            public string token { get; set; }

            public List<string> topics { get; set; }
        }

        private static void readFirebaseState()
        {
            string path = Path.Combine(dataDir, "firebase.json");
            FirebaseState state = File.Exists(path) ? JsonConvert.DeserializeObject<FirebaseState>(File.ReadAllText(path)) : null;
            firebaseToken = state?.token;
            lock (topics)
            {
                topics.Clear();
                foreach (string topic in state?.topics ?? new List<string>())
                {
                    topics.Add(topic);
                }
            }
        }

        private static void saveFirebaseState()
        {
            FirebaseState state;
            lock (topics)
            {
                state = new FirebaseState { token = firebaseToken, topics = topics.ToList() };
            }
            File.WriteAllText(Path.Combine(dataDir, "firebase.json"), JsonConvert.SerializeObject(state));
        }
    }
}
