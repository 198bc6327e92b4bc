// Stand-in for the phone's screen and touch: boots the stand-in phone with the app, shows the page as
// text and takes the user's touches and keys as commands. The console (Program) and the tests use it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.StandIn;
using Xamarin.Forms;

namespace TorteTra.DeviceConsole
{
    /// <summary>
    /// Everything it prints goes to Output, line blocks: the screen as "| " lines, phone events as
    /// "! " lines (toasts, notifications, browser, share, app closed), commands as "> " lines and
    /// plain messages. Run returns what it printed while doing the command.
    /// </summary>
    public class DeviceDriver
    {
        private static string TAG = "DeviceDriver";

        /// <summary>Rows a screen shows at first; scroll shows the rest.</summary>
        public static int RowsOnScreen = 5;

        /// <summary>The longest wait for the app to settle after a command.</summary>
        public static TimeSpan SettleTimeout = TimeSpan.FromSeconds(60);

        private static TimeSpan pollInterval = TimeSpan.FromMilliseconds(100);
        private static TimeSpan stableTime = TimeSpan.FromMilliseconds(200);
        private static TimeSpan idleRound = TimeSpan.FromMilliseconds(300);

        /// <summary>How many rows of each list have appeared, and for which items source.</summary>
        private class ListState
        {
            public object itemsSource;
            public int appeared;
        }

        private ConditionalWeakTable<ListView, ListState> listStates = new ConditionalWeakTable<ListView, ListState>();
        private readonly object outputLock = new object();
        private StringBuilder capture;
        private string printedScreen;
        private string seenScreen;
        private Stopwatch seenSince = new Stopwatch();
        private bool atHome;
        private bool started;

        /// <summary>Each block of text the device prints, as it prints it.</summary>
        public event Action<string> Output;

        /// <summary>
        /// Boots the phone with the app's files in dataDir (deleted first when clean), launches the
        /// MainLauncher activity, waits until the app shows a page and has settled, and prints it.
        /// With online false the phone has no connection from the start.
        /// </summary>
        public void Start(string dataDir, bool clean, bool online = true)
        {
            dataDir = Path.GetFullPath(dataDir);
            if (clean && Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
            Directory.CreateDirectory(dataDir);
            Phone.Event += onPhoneEvent;
            Phone.Boot(dataDir, typeof(TorteTra.Droid.SplashActivity).Assembly);
            started = true;
            Phone.NetworkAvailable = online;
            Phone.LaunchMainActivity();
            var watch = Stopwatch.StartNew();
            while (!Phone.RunOnMain(() => Phone.CurrentApplication?.MainPage != null))
            {
                if (watch.Elapsed > SettleTimeout)
                {
                    emit("(no page after " + (int)SettleTimeout.TotalSeconds + " s)");
                    break;
                }
                Thread.Sleep(pollInterval);
            }
            settle(SettleTimeout);
        }

        /// <summary>The text of what the phone shows now, one element a line.</summary>
        public string Render()
        {
            if (atHome)
            {
                return "(home screen)";
            }
            try
            {
                return Phone.RunOnMain(() => ScreenReader.read().text());
            }
            catch (Exception e)
            {
                return "(screen error: " + e.GetBaseException().Message + ")";
            }
        }

        /// <summary>
        /// Does one command (tap TEXT, pull, scroll, back, drawer, network on|off, home, resume,
        /// launch, token [VALUE], push JSON, open N, wait SECONDS), waits until the app settles and returns
        /// all it printed meanwhile: the command, messages, phone events and the screen if it
        /// changed.
        /// </summary>
        public string Run(string command)
        {
            lock (outputLock)
            {
                capture = new StringBuilder();
            }
            emit("> " + command);
            try
            {
                execute(command.Trim());
            }
            catch (Exception e)
            {
                emit("error: " + e.GetBaseException().Message);
                AppLog.writeLog(TAG, e.ToString());
            }
            settle(SettleTimeout);
            lock (outputLock)
            {
                string result = capture.ToString();
                capture = null;
                return result;
            }
        }

        /// <summary>Shuts the phone down; a new Start may follow.</summary>
        public void Stop()
        {
            Phone.Event -= onPhoneEvent;
            if (started)
            {
                started = false;
                Phone.Shutdown();
            }
            atHome = false;
            printedScreen = null;
            seenScreen = null;
        }

        private void execute(string command)
        {
            int space = command.IndexOf(' ');
            string verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            string argument = space < 0 ? "" : command.Substring(space + 1);
            switch (verb)
            {
                case "":
                    break;
                case "tap":
                    tap(argument);
                    break;
                case "pull":
                    pull();
                    break;
                case "scroll":
                    scroll();
                    break;
                case "back":
                    back();
                    break;
                case "drawer":
                    openDrawer();
                    break;
                case "network":
                    switch (argument.Trim().ToLowerInvariant())
                    {
                        case "on":
                            Phone.NetworkAvailable = true;
                            break;
                        case "off":
                            Phone.NetworkAvailable = false;
                            break;
                        default:
                            emit("network on|off");
                            break;
                    }
                    break;
                case "launch":
                    atHome = false;
                    Phone.LaunchMainActivity();
                    break;
                case "home":
                    Phone.Home();
                    atHome = true;
                    break;
                case "resume":
                    atHome = false;
                    Phone.Resume();
                    break;
                case "token":
                    string token = argument.Trim().Length > 0
                        ? argument.Trim()
                        : "token-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                    emit("token " + token);
                    Phone.RefreshToken(token);
                    break;
                case "push":
                    Phone.Push(new Dictionary<string, string> { { "message", argument.Trim() } });
                    break;
                case "open":
                    int number;
                    if (!int.TryParse(argument.Trim(), out number))
                    {
                        emit("open N: N as printed in \"notification N: ...\"");
                        break;
                    }
                    openNotification(number);
                    break;
                case "wait":
                    double seconds;
                    if (!double.TryParse(argument.Trim(), System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        emit("wait SECONDS");
                        break;
                    }
                    watch(TimeSpan.FromSeconds(seconds));
                    break;
                default:
                    emit("unknown command \"" + command + "\"; commands: tap TEXT, pull, scroll, back, drawer, "
                        + "network on|off, home, resume, launch, token [VALUE], push JSON, open N, wait SECONDS, quit");
                    break;
            }
        }

        /// <summary>
        /// Touches the first tappable line whose text is TEXT (ignoring case and outer spaces),
        /// else the first that contains it.
        /// </summary>
        private void tap(string text)
        {
            string wanted = text.Trim();
            if (wanted.Length == 0)
            {
                emit("tap TEXT");
                return;
            }
            string result = Phone.RunOnMain(() =>
            {
                if (atHome)
                {
                    return "no \"" + wanted + "\" on screen";
                }
                List<ScreenLine> lines = ScreenReader.read().lines;
                ScreenLine line = lines.FirstOrDefault(l => l.tap != null && l.keys.Any(k => sameText(k, text)))
                    ?? lines.FirstOrDefault(l => l.tap != null && l.keys.Any(k => containsText(k, wanted)));
                if (line == null)
                {
                    bool shown = lines.Any(l => l.keys.Any(k => containsText(k, wanted)));
                    return shown ? "\"" + wanted + "\" does nothing when tapped" : "no \"" + wanted + "\" on screen";
                }
                line.tap();
                return null;
            });
            if (result != null)
            {
                emit(result);
            }
        }

        private static bool sameText(string key, string text)
        {
            if (key == null)
            {
                return false;
            }
            if (string.Equals(key, text, StringComparison.OrdinalIgnoreCase)
                || string.Equals(key.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Drawer subcategories read "- Name".
            return string.Equals(key.Trim().TrimStart('-').Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool containsText(string key, string text)
        {
            return key != null && key.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Pull to refresh as the list's renderer does it: SendRefreshing.</summary>
        private void pull()
        {
            string result = Phone.RunOnMain(() =>
            {
                ListView listView = atHome ? null : ScreenReader.read().listViews.FirstOrDefault();
                if (listView == null)
                {
                    return "no list on screen";
                }
                if (!listView.IsPullToRefreshEnabled)
                {
                    return "this list does not refresh";
                }
                if (listView.IsRefreshing)
                {
                    return "already refreshing";
                }
                ((IListViewController)listView).SendRefreshing();
                return null;
            });
            if (result != null)
            {
                emit(result);
            }
        }

        /// <summary>
        /// Scrolls the list on screen to its end: each row appears in order, and rows that load
        /// meanwhile appear too, until no new row comes.
        /// </summary>
        private void scroll()
        {
            bool anyList = false;
            for (int round = 0; round < 1000; round++)
            {
                int shown = Phone.RunOnMain(() =>
                {
                    ListView listView = atHome ? null : ScreenReader.read().listViews.FirstOrDefault();
                    if (listView == null)
                    {
                        return -1;
                    }
                    return showRows(listView, int.MaxValue);
                });
                if (shown < 0)
                {
                    if (!anyList)
                    {
                        emit("no list on screen");
                    }
                    return;
                }
                anyList = true;
                if (shown == 0)
                {
                    return;
                }
                waitIdle(SettleTimeout);
            }
        }

        /// <summary>An open drawer takes the back key and closes, as Android's drawer layout does.</summary>
        private void back()
        {
            if (atHome)
            {
                return;
            }
            bool closed = Phone.RunOnMain(() =>
            {
                FlyoutPage drawerPage = ScreenReader.read().drawerPage;
                if (drawerPage == null || !drawerPage.IsPresented)
                {
                    return false;
                }
                drawerPage.IsPresented = false;
                return true;
            });
            if (!closed)
            {
                Phone.Back();
            }
        }

        private void openDrawer()
        {
            bool opened = Phone.RunOnMain(() =>
            {
                FlyoutPage drawerPage = atHome ? null : ScreenReader.read().drawerPage;
                if (drawerPage == null)
                {
                    return false;
                }
                drawerPage.IsPresented = true;
                return true;
            });
            if (!opened)
            {
                emit("no drawer on screen");
            }
        }

        /// <summary>N is the notification's id, as printed in "notification N: ...".</summary>
        private void openNotification(int id)
        {
            IReadOnlyList<Android.App.Notification> notifications = Phone.Notifications;
            int index = -1;
            for (int i = 0; i < notifications.Count; i++)
            {
                if (notifications[i].Id == id)
                {
                    index = i;
                }
            }
            if (index < 0)
            {
                emit("no notification " + id + "; shown: "
                    + (notifications.Count == 0 ? "none" : string.Join(", ", notifications.Select(n => n.Id))));
                return;
            }
            atHome = false;
            Phone.OpenNotification(index);
        }

        /// <summary>
        /// Fires ItemAppearing for the rows of this list that have not appeared yet, up to the
        /// first rowsWanted rows; a list with a new items source starts over. Returns how many.
        /// </summary>
        private int showRows(ListView listView, int rowsWanted)
        {
            ListState state = listStates.GetOrCreateValue(listView);
            if (!ReferenceEquals(state.itemsSource, listView.ItemsSource))
            {
                state.itemsSource = listView.ItemsSource;
                state.appeared = 0;
            }
            var items = listView.TemplatedItems;
            int last = Math.Min(rowsWanted, items.Count);
            int shown = 0;
            var controller = (IListViewController)listView;
            while (state.appeared < last)
            {
                controller.SendCellAppearing(items[state.appeared]);
                state.appeared++;
                shown++;
                // An appearing row may change the list.
                last = Math.Min(rowsWanted, items.Count);
            }
            return shown;
        }

        /// <summary>The first rows of every list on screen appear, as a screen would show them.</summary>
        private bool showFirstRows()
        {
            if (atHome)
            {
                return false;
            }
            try
            {
                return Phone.RunOnMain(() =>
                {
                    int shown = 0;
                    foreach (ListView listView in ScreenReader.read().listViews)
                    {
                        shown += showRows(listView, RowsOnScreen);
                    }
                    return shown > 0;
                });
            }
            catch (Exception e)
            {
                emit("error: " + e.GetBaseException().Message);
                return false;
            }
        }

        /// <summary>
        /// Waits until the app is idle (printing the screen when it changes and stays for a moment
        /// meanwhile), lets the first rows of new lists appear, and prints the screen if it changed.
        /// </summary>
        private void settle(TimeSpan max)
        {
            for (int round = 0; round < 20; round++)
            {
                if (!waitIdle(max) || !showFirstRows())
                {
                    break;
                }
            }
            printScreen(Render());
        }

        /// <summary>
        /// Phone.WaitIdle in short rounds on this thread, looking at the screen between them: a
        /// look is a main-thread message, so looking while WaitIdle runs would break its quiet
        /// window, and WaitIdle counts other busy thread-pool threads than its caller's.
        /// </summary>
        private bool waitIdle(TimeSpan max)
        {
            var watch = Stopwatch.StartNew();
            while (!Phone.WaitIdle(idleRound))
            {
                if (watch.Elapsed > max)
                {
                    emit("(still busy after " + (int)max.TotalSeconds + " s)");
                    return false;
                }
                pollScreen();
            }
            return true;
        }

        /// <summary>Looks at the screen for a while, printing it when it changes and stays.</summary>
        private void watch(TimeSpan time)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < time)
            {
                Thread.Sleep(pollInterval);
                pollScreen();
            }
        }

        private void pollScreen()
        {
            string screen = Render();
            if (screen != seenScreen)
            {
                seenScreen = screen;
                seenSince.Restart();
            }
            else if (seenSince.Elapsed >= stableTime)
            {
                printScreen(screen);
            }
        }

        private void printScreen(string screen)
        {
            seenScreen = screen;
            if (screen == printedScreen)
            {
                return;
            }
            printedScreen = screen;
            emit(string.Join("\n", screen.Split('\n').Select(line => "| " + line)));
        }

        private void onPhoneEvent(string text)
        {
            if (text == "app closed")
            {
                atHome = false;
            }
            emit("! " + text);
        }

        private void emit(string text)
        {
            lock (outputLock)
            {
                capture?.AppendLine(text);
                Output?.Invoke(text);
            }
        }
    }
}
