/*
 * Wraps one SQLite connection to TorteTra.db in the personal folder, which caches categories,
 * banners, news and social media strings. The constructor opens the file and creates the four
 * tables, so a new instance can insert and read right away. Insert methods copy listed fields into
 * fresh objects before storing them. Most methods catch exceptions and either log or return an
 * empty list, so failures show up as missing data. The four emptiness checks and closeDataBase
 * have no catch, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using System.IO;

namespace TorteTra
{
    public class DatabaseHelper
    {
        private static string TAG = "DatabaseHelper";
        /// <summary>
        /// Stays null if opening fails; calls after that throw inside their own try blocks and log
        /// or return empty.
        /// </summary>
        SQLiteConnection db;
        public DatabaseHelper()
        {
            createOrOpenDatabase();
            createCategoryTable();
            createBannerTable();
            createNewsTable();
            createSocialMediaTable();
        }

        public void createOrOpenDatabase()
        {
            try
            {
                var sqliteFilename = "TorteTra.db";
                string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // Documents folder
                var path = Path.Combine(documentsPath, sqliteFilename);
                // The second argument makes sqlite-net store DateTime values as ticks.
                db = new SQLiteConnection(path, true);

            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception:: creating database::" + ex.Message);
            }
        }

        /// <summary>
        /// Removes every row but keeps the table, so the insert methods can refill the cache
        /// afterwards.
        /// </summary>
        public void truncateCategoryTable()
        {
            try
            {
                db.DeleteAll<Category>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::delete category table::" + ex.Message);
            }
        }
        public void truncateNewsTable()
        {
            try
            {
                db.DeleteAll<News>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::delete news table::" + ex.Message);
            }
        }
        public void truncateBannerTable()
        {
            try
            {
                db.DeleteAll<BannerImage>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::delete banner table::" + ex.Message);
            }
        }
        public void truncateSocialMediaTable()
        {
            try
            {
                db.DeleteAll<SocialMediaResponse>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::delete social media table::" + ex.Message);
            }
        }

        public void createCategoryTable()
        {
            try
            {
                // CreateTable creates a missing table and adds missing columns while keeping
                // existing rows, so building a new helper leaves cached data in place.
                db.CreateTable<Category>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::create category table::" + ex.Message);
            }

        }

        /// <summary>
        /// Unlike the other create methods, a failure here is swallowed without a log entry.
        /// </summary>
        public void createNewsTable()
        {
            try
            {
                db.CreateTable<News>();
            }
            catch (Exception)
            {

            }

        }

        public void createBannerTable()
        {
            try
            {
                db.CreateTable<BannerImage>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::create banner table::" + ex.Message);
            }
        }

        void createSocialMediaTable()
        {
            try
            {
                db.CreateTable<SocialMediaResponse>();
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::create social media table::" + ex.Message);
            }
        }

        public void insertIntoCategoryTable(Category category)
        {
            // A fresh object leaves _id at 0 so AutoIncrement assigns a new key; the same server
            // id inserted twice gives two rows, because only _id is unique.
            Category cat = new Category()
            {
                id = category.id,
                slug = category.slug,
                term_id = category.term_id,
                nepalias_en = category.nepalias_en,
                parentId = category.parentId,
                hasChild = category.hasChild
            };
            try
            {
                db.Insert(cat);

            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::insert into category table::" + ex.Message);

            }
        }

        /// <summary>
        /// Each call adds one row holding a raw string; App uses the first two rows returned, so
        /// how many rows are stored and in what order decides what it receives.
        /// </summary>
        public void insertIntoSocialMediaTable(string socialMedia)
        {
            SocialMediaResponse item = new SocialMediaResponse()
            {
                data = socialMedia
            };
            try
            {
                db.Insert(item);
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::insert into Social media table::" + ex.Message);
            }

        }
        public void insertIntoBannerTable(BannerImage banner)
        {
            BannerImage item = new BannerImage()
            {
                id = banner.id,
                image = banner.image,
                name = banner.name
            };
            try
            {
                db.Insert(item);
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::insert into Banner Image table::" + ex.Message);
            }

        }
        public void insertIntoNewsTable(News news)
        {
            // Object construction sits inside the try here, so a null argument is logged rather
            // than thrown.
            try
            {
                News item = new News()
                {
                    id = news.id,
                    url = news.url,
                    title = news.title,
                    body = news.body,
                    created = news.created,
                    image = news.image,
                    coverimage = news.coverimage,
                    thumbimage = news.thumbimage
                };
                db.Insert(item);
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::insert into news table::" + ex.Message);
            }
        }

        public System.Collections.Generic.List<Category> getCategory()
        {
            try
            {
                // Returns the flat rows with parentId and hasChild; child lists are empty because
                // that property is not stored, and App rebuilds the hierarchy.
                var listCategory = db.Query<Category>("select * from Category");
                return listCategory;
            }
            catch (Exception)
            {
                return new System.Collections.Generic.List<Category>();
            }

        }

        public System.Collections.Generic.List<News> getNews()
        {
            try
            {
                // Reads the table named LatestNews; any query error, including a missing table,
                // comes back as an empty list.
                var listNews = db.Query<News>("select * from LatestNews");
                return listNews;
            }
            catch (Exception)
            {
                return new System.Collections.Generic.List<News>();
            }
        }

        public System.Collections.Generic.List<BannerImage> getBannerImage()
        {
            try
            {
                var listBanner = db.Query<BannerImage>("select * from BannerImage");
                return listBanner;
            }
            catch (Exception)
            {
                return new System.Collections.Generic.List<BannerImage>();
            }
        }

        public System.Collections.Generic.List<SocialMediaResponse> getSocialMedia()
        {
            try
            {
                // Reads the table named SocialMedia; any error yields an empty list, which App's
                // emptiness check would already have ruled out offline.
                var listSocialMedia = db.Query<SocialMediaResponse>("select * from SocialMedia");
                return listSocialMedia;
            }
            catch (Exception)
            {
                return new System.Collections.Generic.List<SocialMediaResponse>();
            }
        }

        public bool isCategoryTableEmpty()
        {
            // Count() runs a COUNT query on the mapped table.
            if (db.Table<Category>().Count() > 0)
            {
                return false;
            }
            return true;
        }

        public bool isNewsTableEmpty()
        {
            if (db.Table<News>().Count() > 0)
            {
                return false;
            }
            return true;
        }

        public bool isBannerTableEmpty()
        {
            if (db.Table<BannerImage>().Count() > 0)
            {
                return false;
            }
            return true;
        }

        public bool isSocialMediaTableEmpty()
        {
            if (db.Table<SocialMediaResponse>().Count() > 0)
            {
                return false;
            }
            return true;
        }

        public void closeDataBase()
        {
            // Afterwards the connection is unusable until createOrOpenDatabase assigns a new one.
            db.Close();
        }
    }
}
