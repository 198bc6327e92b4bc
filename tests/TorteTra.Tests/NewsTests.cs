/*
 * Tests category pages opened from the drawer. It covers expanding and collapsing subcategories,
 * paging by ten up to the category's count, pull refresh, the empty, offline and server-error
 * screens, and the article page with its links and related stories. Expected rows come from
 * titlesOf, which reads the portal's shared data, so each assertion follows whatever that data
 * holds. Each test starts from launch and moves through the app only with device.Run commands.
 */
using System.Linq;
using Xunit;

namespace TorteTra.Tests
{
    public class NewsTests : PhoneTest
    {
        public NewsTests(NewsPortalFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Expected rows for one category: the portal's stories with that catId, in portal order,
        /// capped at count; fewer come back when the category holds fewer.
        /// </summary>
        private string[] titlesOf(string categoryId, int count)
        {
            return portal.Data.news.Where(n => n.catId == categoryId).Take(count).Select(n => n.title).ToArray();
        }

        [Fact]
        public void drawerOpensAndClosesSubcategoriesAndOpensTheirNews()
        {
            launch();
            device.Run("drawer");
            // The top-level drawer entries are the lines between the "== TorteTra ==" header and
            // "[/drawer]"; subcategories are not among them while collapsed.
            Assert.Equal(new[] { "World", "Sports", "Culture", "Nation" }, lines.SkipWhile(l => l != "== TorteTra ==").Skip(1).TakeWhile(l => l != "[/drawer]"));

            device.Run("tap Sports");
            Assert.Contains("- Football", lines);
            // A second tap on the same parent collapses it again.
            device.Run("tap Sports");
            Assert.DoesNotContain("- Football", lines);

            device.Run("tap Sports");
            device.Run("tap - Football");
            Assert.Contains("== Football ==", lines);
            // Football's page lists the first ten stories with catId "6".
            Assert.Equal(titlesOf("6", 10), rows);

            device.Run("drawer");
            device.Run("tap World");
            Assert.Contains("== World ==", lines);
            Assert.Equal(titlesOf("1", 10), rows);
        }

        [Fact]
        public void categoryNewsPagesByTenUntilTheCountAndRefreshes()
        {
            launch();
            device.Run("drawer");
            device.Run("tap Nation");
            Assert.Equal(titlesOf("4", 10), rows);

            // Scrolling to the end loads ten more each time the end nears, until the count.
            device.Run("scroll");
            // Nation has 23 stories here: one scroll takes the list from 10 rows through a second
            // page to all 23.
            Assert.Equal(titlesOf("4", 23), rows);
            device.Run("scroll");
            // At the count, scrolling adds nothing.
            Assert.Equal(23, rows.Length);

            Assert.Contains("! toast: News refreshed successfully.", device.Run("pull"));
            // Pull refresh goes back to only the first ten rows.
            Assert.Equal(titlesOf("4", 10), rows);

            device.Run("tap Home");
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
            device.Run("drawer");
            device.Run("tap World");
            device.Run("back");
            // Back from a category page opened through the drawer returns to the dashboard.
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
        }

        [Fact]
        public void categoryNewsShowsEmptyOfflineAndServerErrorScreens()
        {
            launch();
            device.Run("drawer");
            device.Run("tap Culture");
            // Culture has no stories, so it shows the empty message instead of rows.
            Assert.Contains("No news in this category.", lines);

            device.Run("network off");
            device.Run("drawer");
            device.Run("tap World");
            Assert.Contains("No internet connection.", lines);
            device.Run("network on");
            device.Run("tap RELOAD");
            // After RELOAD with the network back on, the same World page shows its first ten
            // stories.
            Assert.Equal(titlesOf("1", 10), rows);

            // getNews fails from here on, so the next category page shows the server error until
            // RecoverAll.
            portal.Fail("getNews");
            device.Run("drawer");
            device.Run("tap Nation");
            Assert.Contains("Error loading data from server.", lines);
            portal.RecoverAll();
            device.Run("tap RELOAD");
            Assert.Equal(titlesOf("4", 10), rows);
        }

        [Fact]
        public void articleShowsTheStoryItsLinksAndRelatedStoriesInPlace()
        {
            launch();
            var story = portal.Data.news[0];
            device.Run("tap " + story.title);

            // The article opens with Share, the title and the formatted date, in that order.
            Assert.Equal(new[] { "[Share]", story.title, "Dec 01, 2026 03:10 AM" }, lines.Take(3));
            Assert.Contains("(View news in website)", lines);
            Assert.Contains("! browser: " + story.url, device.Run("tap View news in website"));
            // Share and "View news in website" both use the story's url.
            Assert.Contains("! share: " + story.url, device.Run("tap Share"));
            // Up to five stories around it, itself included.
            Assert.Equal(portal.Data.news.Take(5).Select(n => n.title), rows);

            var related = portal.Data.news[3];
            device.Run("tap " + related.title);
            // A related story replaces the article in place: its title is now the second line.
            Assert.Equal(related.title, lines[1]);
            Assert.Contains("! share: " + related.url, device.Run("tap Share"));

            device.Run("back");
            // One back returns to the dashboard, so related taps opened no extra page.
            Assert.Contains("[Facebook] [Twitter] [Settings]", screen);
        }
    }
}
