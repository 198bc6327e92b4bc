// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init setting
// up Device.PlatformServices, Device.Info and the system resources on the phone stand-in,
// FormsAppCompatActivity hosting an Application, and the plug-ins' Android renderers' Init
// (FFImageLoading.Forms.Platform, CarouselView.FormsPlugin.Android). Nothing is drawn: pages are
// only kept, and told when they appear and disappear as a renderer would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool platformSet;

        /// <summary>The activity that called Init last.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        /// <summary>
        /// Keeps the activity as Forms.Context and, the first time, sets Forms' platform: services
        /// on the main looper, the screen, the idiom, the system resources, and the scan of the
        /// loaded assemblies for [assembly: Dependency] registrations.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (platformSet)
            {
                return;
            }
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResourcesProvider>();
            // As the Android platform does: registers renderers (none here) and initialises
            // DependencyService with Device.GetAssemblies(), which includes the app's assembly.
            Registrar.RegisterAll(new Type[0]);
            platformSet = true;
        }

        /// <summary>The process ends: its subscriptions go with it.</summary>
        internal static void reset()
        {
            Context = null;
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts a Forms Application: keeps it as Application.Current, passes start, sleep, resume and
    /// the back key, and tells pages when they appear and disappear as the renderers do: after each
    /// main-thread message while in front, pages newly on screen appear and pages gone disappear
    /// (the main page, navigation's current page, the flyout and the detail); the pages shown inside
    /// a navigation page also disappear on pause and appear again on resume.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private global::Xamarin.Forms.Application application;
        private bool restarting;
        private readonly List<Page> shownPages = new List<Page>();

        internal global::Xamarin.Forms.Application LoadedApplication => application;

        protected void LoadApplication(global::Xamarin.Forms.Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            this.application = application;
            global::Xamarin.Forms.Application.Current = application;
            syncPages();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarting = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
            {
                return;
            }
            if (restarting)
            {
                application.SendResume();
            }
            else
            {
                application.SendStart();
            }
            restarting = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application == null)
            {
                return;
            }
            global::Xamarin.Forms.Application.Current = application;
            foreach (Page page in shownPages.Where(isInNavigation).ToList())
            {
                page.SendAppearing();
            }
            syncPages();
        }

        protected override void OnPause()
        {
            base.OnPause();
            foreach (Page page in shownPages.Where(isInNavigation).ToList())
            {
                page.SendDisappearing();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage != null && application.MainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>Run by the phone after each main-thread message, for the activity in front.</summary>
        internal void syncPages()
        {
            if (application == null || State != global::Android.App.LifecycleState.Resumed)
            {
                return;
            }
            var now = new List<Page>();
            collect(application.MainPage, now);
            for (int i = shownPages.Count - 1; i >= 0; i--)
            {
                if (!now.Contains(shownPages[i]))
                {
                    Page gone = shownPages[i];
                    shownPages.RemoveAt(i);
                    gone.SendDisappearing();
                }
            }
            foreach (Page page in now)
            {
                if (!shownPages.Contains(page))
                {
                    shownPages.Add(page);
                    page.SendAppearing();
                }
            }
        }

        private static bool isInNavigation(Page page)
        {
            return page.Parent is NavigationPage;
        }

        private static void collect(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            if (page is NavigationPage navigationPage)
            {
                collect(navigationPage.CurrentPage, pages);
            }
            else if (page is FlyoutPage flyoutPage)
            {
                collect(flyoutPage.Flyout, pages);
                collect(flyoutPage.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
            {
                collect(container.CurrentPage, pages);
            }
        }
    }
}

namespace Android.StandIn
{
    internal sealed class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.looper.IsCurrentThread;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public Xamarin.Forms.OSAppTheme RequestedTheme => Xamarin.Forms.OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            Phone.looper.Post(action);
        }

        /// <summary>A delayed main-thread message, posted again while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            MainLooper looper = Phone.looper;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                {
                    looper.PostDelayed(interval, tick);
                }
            };
            looper.PostDelayed(interval, tick);
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker();
        }

        public Assembly[] GetAssemblies()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            if (Phone.appAssembly != null && !assemblies.Contains(Phone.appAssembly))
            {
                assemblies.Add(Phone.appAssembly);
            }
            return assemblies.ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Android's default text sizes, in dp.</summary>
        public double GetNamedSize(Xamarin.Forms.NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case Xamarin.Forms.NamedSize.Micro:
                    return 10;
                case Xamarin.Forms.NamedSize.Medium:
                    return 17;
                case Xamarin.Forms.NamedSize.Large:
                    return 22;
                case Xamarin.Forms.NamedSize.Body:
                    return 16;
                case Xamarin.Forms.NamedSize.Header:
                    return 96;
                case Xamarin.Forms.NamedSize.Title:
                    return 24;
                case Xamarin.Forms.NamedSize.Subtitle:
                    return 16;
                case Xamarin.Forms.NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Xamarin.Forms.Color GetNamedColor(string name)
        {
            return Xamarin.Forms.Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new PhoneIsolatedStorage();
        }

        /// <summary>Opens the link in the browser, as Device.OpenUri does on Android.</summary>
        public void OpenUriAction(Uri uri)
        {
            Phone.startActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));
        }

        public void QuitApplication()
        {
            Phone.looper.Post(Phone.finishAll);
        }

        /// <summary>Nothing is rendered, so views have no native size of their own.</summary>
        public Xamarin.Forms.SizeRequest GetNativeSize(Xamarin.Forms.VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(0, 0));
        }
    }

    /// <summary>The screen: 1080 x 1920 px at density 3, so 360 x 640 dp.</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Xamarin.Forms.Size PixelScreenSize => new Xamarin.Forms.Size(Phone.displayMetrics.WidthPixels, Phone.displayMetrics.HeightPixels);

        public override Xamarin.Forms.Size ScaledScreenSize => new Xamarin.Forms.Size(Phone.displayMetrics.WidthPixels / ScalingFactor, Phone.displayMetrics.HeightPixels / ScalingFactor);

        public override double ScalingFactor => Phone.displayMetrics.Density;
    }

    internal sealed class PhoneSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new Xamarin.Forms.ResourceDictionary();
        }
    }

    /// <summary>
    /// Animations are off on this phone (as with the developer option), so Forms finishes each one
    /// at once; anything that still asks for ticks gets its last one on the main looper.
    /// </summary>
    internal sealed class PhoneTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            Phone.looper.Post(SendFinish);
        }

        protected override void DisableTimer()
        {
        }
    }

    /// <summary>Forms' image cache folder: files/isolated under the phone's data folder.</summary>
    internal sealed class PhoneIsolatedStorage : IIsolatedStorageFile
    {
        private static string full(string path) => Path.Combine(Phone.dataDir, "files", "isolated", path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(full(path)));
            return Task.FromResult<Stream>(new FileStream(full(path), mode, access, share));
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>Stand-in for FFImageLoading's Android renderer; nothing is rendered here.</summary>
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    /// <summary>Stand-in for the carousel plug-in's Android renderer; nothing is rendered here.</summary>
    public static class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}
