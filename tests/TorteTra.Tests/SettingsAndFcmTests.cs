/*
 * Tests the notification setting, token refresh and push messages. pushOf builds a "push" command
 * whose JSON payload carries a newsId and a numeric notificationId. That id is the one the device
 * echoes in "! notification N" and that "open N" refers to. prefs reads the stored values through
 * SharedPreferencesUtil on the main thread. turnNotificationsOff expects the switch to start on,
 * so one tap turns it off.
 */
using System.Linq;
using Android.StandIn;
using TorteTra.Droid.utilities;
using Xunit;

namespace TorteTra.Tests
{
    public class SettingsAndFcmTests : PhoneTest
    {
        public SettingsAndFcmTests(NewsPortalFixture fixture) : base(fixture)
        {
        }

        private static string pushOf(string newsId, int notificationId)
        {
            // newsId is sent as a JSON string and notificationId as a JSON number.
            return "push {\"title\":\"Breaking\",\"message\":\"Budget passed\",\"newsId\":\"" + newsId
                + "\",\"send_date\":\"2026-12-01 10:00:00\",\"notificationId\":" + notificationId + "}";
        }

        private static SharedPreferencesUtil prefs()
        {
            // SharedPreferencesUtil is built on the main thread from the current activity.
            return Phone.RunOnMain(() => new SharedPreferencesUtil(Phone.CurrentActivity));
        }

        private void turnNotificationsOff()
        {
            device.Run("tap Settings");
            Assert.Contains("Notifications [on]", lines);
            device.Run("tap Notifications");
            // Back leaves Settings so the caller starts again from the dashboard.
            device.Run("back");
        }

        [Fact]
        public void settingsSwitchShowsAndKeepsTheNotificationSetting()
        {
            launch();
            turnNotificationsOff();

            device.Run("tap Settings");
            Assert.Contains("Notifications [off]", lines);
            // The off state is kept both on the page and in the stored preferences.
            Assert.False(prefs().getNotificationSetting());
        }

        [Fact]
        public void tokenRefreshSubscribesAndPostsTheTokenOnlyWithBothPermissions()
        {
            launch();
            device.Run("token tok-1");

            // With both permissions granted, the token is posted once as a customer record
            // carrying the device's details.
            var customer = Assert.Single(portal.Customers, c => c.regid == "tok-1");
            Assert.Equal("android", customer.devicetype);
            Assert.Equal("reader@example.com", customer.email);
            Assert.Equal("1.0", customer.appversion);
            Assert.False(string.IsNullOrEmpty(customer.deviceid));
            Assert.Equal(1, prefs().isFcmTokenSentToServer());
            // The refresh also subscribes the device to the "news" topic and marks the token as
            // sent.
            Assert.Contains("news", Phone.Topics);

            // With no permissions granted, a new token is stored but not posted, and the sent flag
            // goes back to 0.
            Phone.GrantedPermissions.Clear();
            device.Run("token tok-2");
            Assert.DoesNotContain(portal.Customers, c => c.regid == "tok-2");
            Assert.Equal("tok-2", prefs().getFcmToken());
            Assert.Equal(0, prefs().isFcmTokenSentToServer());
        }

        [Fact]
        public void pushShowsANotificationOnlyWhileTheSettingIsOn()
        {
            launch();
            Assert.Contains("! notification 7: Breaking | Budget passed", device.Run(pushOf("12", 7)));
            // The notification's content intent carries the story id as its "newsId" extra.
            Assert.Equal("12", Phone.Notifications.Single().ContentIntent.Intent.GetStringExtra("newsId"));

            turnNotificationsOff();
            Assert.DoesNotContain("! notification", device.Run(pushOf("13", 8)));
            // With the setting off, the second push adds no notification; only the first remains.
            Assert.Single(Phone.Notifications);
        }

        [Fact]
        public void openedNotificationShowsTheStoryOrToastsForAnUnknownOne()
        {
            var story = portal.Data.news.Single(n => n.id == "12");
            launch();
            device.Run(pushOf("12", 7));
            device.Run("open 7");

            Assert.Equal(new[] { "[Share]", story.title }, lines.Take(2));
            Assert.Contains("(View news in website)", lines);
            device.Run("back");
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);

            device.Run(pushOf("999", 8));
            // An id the portal does not have gives a toast, and the app stays on the dashboard.
            Assert.Contains("! toast: Error loading news.", device.Run("open 8"));
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);

            // Each alert opens its own story, and one that replaces an alert opens the later story.
            device.Run(pushOf("5", 9));
            device.Run(pushOf("6", 10));
            device.Run(pushOf("1", 11));
            // Reusing notificationId 11 replaces the alert for story 1, so opening 11 must show
            // story 2.
            device.Run(pushOf("2", 11));
            // Each pair is a notification id and the story id it should open; opening them out of
            // push order shows each alert keeps its own story.
            foreach (var opened in new[] { new[] { "10", "6" }, new[] { "9", "5" }, new[] { "11", "2" } })
            {
                device.Run("open " + opened[0]);
                // The title is the second line, right after "[Share]".
                Assert.Equal(portal.Data.news.Single(n => n.id == opened[1]).title, lines.Skip(1).First());
                device.Run("back");
            }
        }
    }
}
