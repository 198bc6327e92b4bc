/*
 * Tests the startup loader, which fetches categories, banners, social links and news from the
 * portal, stores them, then opens the dashboard. Failures are injected by name with portal.Fail
 * and cleared with portal.RecoverAll, to show how RELOAD goes on after a network or server error.
 * Offline tests call launch first to fill the files folder, then relaunch without network, so the
 * dashboard and drawer must come from the stored tables. The last test checks that resume restarts
 * the loader only while loading is unfinished.
 */
using System.Linq;
using Xunit;

namespace TorteTra.Tests
{
    public class LaunchTests : PhoneTest
    {
        public LaunchTests(NewsPortalFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void onlineLaunchStoresEveryStepAndOpensTheDashboard()
        {
            launch();

            // This toolbar line is what the tests treat as proof the dashboard is showing.
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
            Assert.Contains("<banner 1/3> " + portal.Data.banners[0].name, screen);
            // Rows are the first ten portal stories, in portal order.
            Assert.Equal(portal.Data.news.Take(10).Select(n => n.title), rows);
            var dbHelper = new DatabaseHelper();
            // Every loading step was stored: six categories, three banners, both social links in
            // order and ten stories.
            Assert.Equal(6, dbHelper.getCategory().Count);
            Assert.Equal(3, dbHelper.getBannerImage().Count);
            Assert.Equal(new[] { portal.Data.facebook, portal.Data.twitter }, dbHelper.getSocialMedia().Select(s => s.data));
            Assert.Equal(10, dbHelper.getNews().Count);
            dbHelper.closeDataBase();
        }

        [Fact]
        public void onlineLaunchTakesACategoryWithoutAChildList()
        {
            var world = portal.Data.categories[0];
            var children = world.child;
            // World's child list is set to null in the shared data; finally restores it for later
            // tests.
            world.child = null;
            try
            {
                launch();

                Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
                var dbHelper = new DatabaseHelper();
                // Launch still reaches the dashboard and stores six categories, and World still
                // opens its own page.
                Assert.Equal(6, dbHelper.getCategory().Count);
                dbHelper.closeDataBase();
                device.Run("drawer");
                device.Run("tap World");
                Assert.Contains("== World ==", lines);
            }
            finally
            {
                world.child = children;
            }
        }

        [Fact]
        public void loaderWithoutNetworkShowsTheErrorAndReloadGoesOn()
        {
            // Offline, the loader stops on the network error instead of opening the dashboard.
            launch(online: false);
            Assert.Contains("No internet connection.", screen);

            device.Run("network on");
            // With the network back on, RELOAD finishes loading and reaches the dashboard.
            device.Run("tap RELOAD");

            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
        }

        [Fact]
        public void loaderServerFailureReloadRetriesTheFailedStepOnly()
        {
            // Making getBanner fail stops loading after categories, on the server-error screen
            // with RELOAD.
            portal.Fail("getBanner");
            launch();
            Assert.Contains("Error loading data from server.", screen);
            Assert.Contains("(RELOAD)", screen);

            // Categories are stored already: asking for them again would now fail.
            portal.RecoverAll();
            // Seeing the banner and ten rows shows that RELOAD resumed at the banner step and went
            // on to the news.
            portal.Fail("getCategory");
            device.Run("tap RELOAD");

            Assert.Contains("<banner 1/3>", screen);
            Assert.Equal(10, rows.Length);
        }

        [Fact]
        public void offlineLaunchRebuildsTheDashboardFromTheCache()
        {
            launch();
            // Relaunch keeps the same files folder, so this offline start can read only what the
            // first launch stored.
            relaunch(online: false);

            Assert.Contains("<banner 1/3> " + portal.Data.banners[0].name, screen);
            Assert.Equal(portal.Data.news.Take(10).Select(n => n.title), rows);
            Assert.Contains("! browser: " + portal.Data.twitter, device.Run("tap Twitter"));
        }

        [Fact]
        public void offlineDrawerListsASubcategoryOnlyUnderItsParent()
        {
            launch();
            relaunch(online: false);

            device.Run("drawer");
            // A subcategory is not a top-level drawer line until its parent is opened.
            Assert.DoesNotContain("Cricket", lines);
            device.Run("tap Sports");

            // After Sports opens, Cricket shows once as an indented "- " entry and never as a
            // top-level line.
            Assert.Single(lines, "- Cricket");
            Assert.DoesNotContain("Cricket", lines);
        }

        [Fact]
        public void resumeShowsTheLoaderAgainOnlyWhileLoadingIsIncomplete()
        {
            launch(online: false);
            device.Run("home");
            device.Run("network on");
            // Loading was incomplete, so resume runs the loader again and, online now, it reaches
            // the dashboard.
            device.Run("resume");
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);

            device.Run("tap Settings");
            device.Run("home");
            device.Run("resume");
            // Once loading is complete, resume leaves the open Settings page in place.
            Assert.Contains("Notifications [on]", screen);
        }
    }
}
