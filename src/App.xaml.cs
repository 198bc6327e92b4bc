/*
 * Chooses the first page when the app is built. With a network connection it shows DataLoaderPage.
 * Offline, it opens the local SQLite cache through DatabaseHelper. If all four cached tables hold
 * rows, it rebuilds categories, banners, social media strings and news into the fields and hands
 * them to MasterDetailController. The loadingComplete entry in Application.Current.Properties is
 * set false here and read again in OnResume, so a resume while it is still false reopens
 * DataLoaderPage.
 */
using System;
using Xamarin.Forms;

namespace TorteTra
{
    public class App : Application
    {
        private DatabaseHelper dbHelper;
        private System.Collections.Generic.List<Category> categoryList;
        private System.Collections.Generic.List<BannerImage> bannerList;
        private System.Collections.Generic.List<News> latestNewsList;
        private static string TAG = "TorteTra.App";
        private System.Collections.Generic.List<SocialMediaResponse> socialMediaList;
        private bool loadingcomplete;

        public App()
        {
            // Reset on each construction; OnResume treats a stored false as unfinished loading.
            Application.Current.Properties["loadingComplete"] = false;
            if(NetworkConnectionHelper.isNetworkAvailable())
            {
                MainPage = new DataLoaderPage();
            }
            else
            {
                // The lists must exist before the getters run, because getCategoryList appends to
                // categoryList instead of replacing it; the other three getters overwrite their
                // field.
                categoryList = new System.Collections.Generic.List<Category>();
                bannerList = new System.Collections.Generic.List<BannerImage>();
                socialMediaList = new System.Collections.Generic.List<SocialMediaResponse>();
                latestNewsList = new System.Collections.Generic.List<News>();
                // Constructing the helper opens the database and creates any missing tables, so
                // the emptiness checks below query tables that exist.
                dbHelper = new DatabaseHelper();
                // Offline with any of the four tables empty falls back to DataLoaderPage, the same
                // page used when online.
                if (isDataAvailable())
                {
                    getCategoryList();
                    getBannerList();
                    getSocialMediaList();
                    getLatestNewsList();

                    // The first two social media rows returned by the unordered select are passed
                    // as two separate strings.
                    MainPage = new MasterDetailController(categoryList, bannerList, socialMediaList[0].data, socialMediaList[1].data, latestNewsList);
                }
                else
                {
                    MainPage = new DataLoaderPage();
                }
            }
        }

        private void getLatestNewsList()
        {
            latestNewsList = dbHelper.getNews();
        }

        private void getSocialMediaList()
        {
            socialMediaList = dbHelper.getSocialMedia();
        }

        private void getBannerList()
        {
            bannerList = dbHelper.getBannerImage();
        }

        /// <summary>
        /// Rebuilds the category tree from the flat table: each parent gets the rows whose parentId
        /// equals its id, and only rows without a parentId make the top-level list.
        /// </summary>
        private void getCategoryList()
        {
            var storedCategoryList = dbHelper.getCategory();
            // Example: rows A (hasChild), B (parentId A) and C (no parentId, no hasChild) give a
            // top-level list [A{B}, C], with B only inside A. A hasChild row goes to the top level
            // even if it has a parentId. Children are the raw stored rows, whose child list is
            // empty, so the tree is one level deep.
            foreach (Category category in storedCategoryList)
            {
                if (category.hasChild == true)
                {
                    var childlist = new System.Collections.Generic.List<Category>();
                    foreach (Category cat in storedCategoryList)
                    {
                        // String comparison of ids; each parent scans the whole list, so cost
                        // grows with the square of the row count.
                        if (category.id.Equals(cat.parentId))
                        {
                            childlist.Add(cat);
                        }
                    }

                    // A new object is built instead of reusing the stored row, copying only the
                    // identifying fields and the collected children; hasChild and parentId stay at
                    // their defaults.
                    var parentCategory = new Category()
                    {
                        id = category.id,
                        term_id = category.term_id,
                        slug = category.slug,
                        nepalias_en = category.nepalias_en,
                        child = childlist
                    };
                    categoryList.Add(parentCategory);
                }
                else if (category.parentId == null)
                {
                    // Top-level leaf with an explicit empty child list, so later code can iterate
                    // it without a null check.
                    var cat = new Category()
                    {
                        id = category.id,
                        term_id = category.term_id,
                        slug = category.slug,
                        nepalias_en = category.nepalias_en,
                        child = new System.Collections.Generic.List<Category>()
                        
                    };
                    categoryList.Add(cat);
                }

            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppLog.writeLog(TAG, "OnStart");
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            AppLog.writeLog(TAG, "OnSleep");
        }

        protected override void OnResume()
        {
            AppLog.writeLog(TAG, "OnResume");
            // Handle when your app resumes
            if (Application.Current.Properties.ContainsKey("loadingComplete"))
            {
                // The cast expects a bool under this key; if the key is absent, the field keeps
                // its previous value, false by default.
                loadingcomplete = (bool)Application.Current.Properties["loadingComplete"];
            }

            if(!loadingcomplete)
            {
                MainPage = new DataLoaderPage();
            }
            
        }

        /// <summary>
        /// True only when none of the four tables is empty; each check counts rows in its own
        /// table.
        /// </summary>
        bool isDataAvailable()
        {
            if (!dbHelper.isBannerTableEmpty() && !dbHelper.isCategoryTableEmpty() && !dbHelper.isNewsTableEmpty() && !dbHelper.isSocialMediaTableEmpty())
            {
                return true;
            }
            return false;


        }
    }
}
