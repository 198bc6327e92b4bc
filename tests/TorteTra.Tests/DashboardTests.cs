/*
 * Tests the home dashboard that launch opens against the shared news portal. It checks how dates
 * and briefs render, which cell type each row gets, how the banner advances, what pull-to-refresh
 * updates, what the toolbar opens and the double-back exit. Each test reads the rendered page
 * through the inherited screen, lines and rows, and drives it with device.Run commands. The
 * refresh test changes the portal's shared news list and undoes that in finally, so later tests in
 * the collection see the original data.
 */
using System.Linq;
using Android.StandIn;
using NewsServer;
using Xamarin.Forms;
using Xunit;

namespace TorteTra.Tests
{
    public class DashboardTests : PhoneTest
    {
        /// <summary>
        /// The fixture goes to PhoneTest, which takes its portal and clears any failures injected
        /// by an earlier test.
        /// </summary>
        public DashboardTests(NewsPortalFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void dashboardShowsReadableDatesBriefsCellsByImageAndAMovingBanner()
        {
            launch();

            Assert.Contains("Dec 01, 2026 03:10 AM", lines);
            // The stored created value must never be shown raw: no line may start with its
            // year-first form.
            Assert.DoesNotContain(lines, line => line.StartsWith("2026-"));
            // The body's <br> and &nbsp; make one line of brief.
            Assert.Contains("Market fire contained, officials said. Details to follow soon.", lines);
            // The check reads live Xamarin.Forms objects, so it runs on the app's main thread
            // through Phone.RunOnMain.
            Phone.RunOnMain(() =>
            {
                // The cast chain is MainPage as MasterDetailPage, its Detail as NavigationPage,
                // then that page's current page; any other page shape throws and fails the test.
                var dashboard = (ContentPage)((NavigationPage)((MasterDetailPage)Phone.CurrentApplication.MainPage).Detail).CurrentPage;
                var listView = (ListView)((StackLayout)dashboard.Content).Children[0];
                // Ten templated items match the first page of ten stories.
                Assert.Equal(10, listView.TemplatedItems.Count);
                foreach (Cell cell in listView.TemplatedItems)
                {
                    bool hasImage = !string.IsNullOrEmpty(((News)cell.BindingContext).image);
                    // A row must be a NewsWithImageViewCell exactly when its News has a non-empty
                    // image; a null or empty image needs the other cell type.
                    Assert.Equal(hasImage, cell is NewsWithImageViewCell);
                }
            });

            // Every 5 s the banner moves on, and back at the end.
            Assert.Contains("<banner 1/3>", screen);
            device.Run("wait 5");
            Assert.Contains("<banner 2/3>", screen);
            device.Run("wait 5");
            Assert.Contains("<banner 3/3>", screen);
            // After 3/3 the banner turns back to 2/3 instead of wrapping to 1/3.
            device.Run("wait 5");
            Assert.Contains("<banner 2/3>", screen);
        }

        [Fact]
        public void pullRefreshesTheListTheTableAndTheHomeDashboard()
        {
            var fresh = new StoredNews { id = "99", catId = "1", title = "Fresh story", body = "Just in.", created = "2026-12-02 08:00:00", url = "http://news-portal.example/news/99" };
            launch();
            // The story is inserted after launch, so the first load cannot contain it and only the
            // pull can bring it in.
            portal.Data.news.Insert(0, fresh);
            try
            {
                Assert.Contains("! toast: Latest news refreshed!!", device.Run("pull"));
                Assert.Equal("Fresh story", rows[0]);
                // The list stays at ten rows, so a refresh replaces the first page rather than
                // adding to it.
                Assert.Equal(10, rows.Length);
                var dbHelper = new DatabaseHelper();
                // A new DatabaseHelper reads the stored table, which must also be replaced: fresh
                // story first, still ten rows.
                Assert.Equal("Fresh story", dbHelper.getNews()[0].title);
                Assert.Equal(10, dbHelper.getNews().Count);
                dbHelper.closeDataBase();

                device.Run("drawer");
                device.Run("tap Nation");
                // Leaving for a category and tapping Home rebuilds the dashboard, which must show
                // the refreshed story too.
                device.Run("tap Home");
                Assert.Contains("[Settings]", screen);
                Assert.Equal("Fresh story", rows[0]);

                device.Run("network off");
                Assert.Contains("No internet connection.", device.Run("pull"));
                // Offline, the pull reports the error in its own output but leaves no error on the
                // page and keeps the list.
                Assert.DoesNotContain("No internet connection.", screen);
                Assert.Equal("Fresh story", rows[0]);
            }
            finally
            {
                // The removal runs even when an assertion fails, so the shared portal data is
                // restored for the other tests.
                portal.Data.news.Remove(fresh);
            }
        }

        [Fact]
        public void toolbarOpensTheLinksAndSettings()
        {
            launch();

            // Facebook and Twitter open the links held in the portal's data.
            Assert.Contains("! browser: " + portal.Data.facebook, device.Run("tap Facebook"));
            Assert.Contains("! browser: " + portal.Data.twitter, device.Run("tap Twitter"));
            device.Run("tap Settings");
            Assert.Contains("== Settings ==", screen);
        }

        [Fact]
        public void backTwiceWithinThreeSecondsLeavesTheApp()
        {
            launch();

            Assert.Contains("! toast: Press back button again to exit.", device.Run("back"));
            // Waiting 3.5 s lets the three-second window lapse, so the next back toasts again
            // instead of closing.
            device.Run("wait 3.5");
            Assert.Contains("! toast: Press back button again to exit.", device.Run("back"));
            // This back comes right after a toast, within the window, so the app closes.
            Assert.Contains("! app closed", device.Run("back"));
        }
    }
}
