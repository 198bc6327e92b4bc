/*
 * Checks that DatabaseHelper gives back the category, banner, social-link and news rows written
 * through it, on a brand-new database file. The test points HOME at a fresh temporary folder with
 * a Documents subfolder, where the file is expected as TorteTra.db, and restores HOME and deletes
 * that folder in finally. The assembly attribute turns off parallel test runs, which this test
 * needs because HOME is shared by the whole process.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorteTra.Tests
{
    public class DatabaseHelperTests
    {
        [Fact]
        public void rowsWrittenComeBackThroughTheAppsQueries()
        {
            // The GUID suffix gives each run its own folder, so the database always starts empty.
            string home = Path.Combine(Path.GetTempPath(), "tortetra-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            // The old value is kept so finally can put it back even if an assertion fails.
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", home);
            try
            {
                var dbHelper = new DatabaseHelper();
                Assert.True(dbHelper.isNewsTableEmpty());
                dbHelper.insertIntoCategoryTable(new Category { id = "2", nepalias_en = "Sports", hasChild = true });
                // Cricket is a child of Sports by parentId, while Sports is marked as having
                // children.
                dbHelper.insertIntoCategoryTable(new Category { id = "5", nepalias_en = "Cricket", parentId = "2" });
                dbHelper.insertIntoBannerTable(new BannerImage { id = "1", image = "http://x/b.jpg", name = "Banner" });
                dbHelper.insertIntoSocialMediaTable("https://facebook.example/t");
                dbHelper.insertIntoSocialMediaTable("https://twitter.example/t");
                dbHelper.insertIntoNewsTable(new News { id = "12", title = "Story", body = "Body<br>", created = "2026-12-01 10:30:00", newsBrief = "x" });

                // Categories come back in the order they were inserted.
                Assert.Equal(new[] { "Sports", "Cricket" }, dbHelper.getCategory().ConvertAll(c => c.nepalias_en));
                Assert.Equal("2", dbHelper.getCategory()[1].parentId);
                Assert.Equal("Banner", Assert.Single(dbHelper.getBannerImage()).name);
                var links = dbHelper.getSocialMedia();
                Assert.Equal("https://facebook.example/t", links[0].data);
                // Social links come back in insert order: the first is Facebook, the second
                // Twitter.
                Assert.Equal("https://twitter.example/t", links[1].data);
                var news = Assert.Single(dbHelper.getNews());
                Assert.Equal("Story", news.title);
                // The brief given on insert is not read back: getNews returns newsBrief as null.
                Assert.Null(news.newsBrief);
                Assert.True(File.Exists(Path.Combine(home, "Documents", "TorteTra.db")));

                // Truncating clears the news table only; the helper stays open until
                // closeDataBase.
                dbHelper.truncateNewsTable();
                Assert.Empty(dbHelper.getNews());
                dbHelper.closeDataBase();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", oldHome);
                // The recursive delete also removes the database file created inside the folder.
                Directory.Delete(home, true);
            }
        }
    }
}
