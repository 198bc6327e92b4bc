// Stand-in for the news portal (news-portal.example) that can't be had here: the JSON shapes it reads and answers.
namespace NewsServer
{
    // Property names are lower case on purpose: they are the JSON field names (no naming policy is applied).

    public class Category
    {
        public string id { get; set; }
        public string term_id { get; set; }
        public string nepalias_en { get; set; }
        public string slug { get; set; }
        public List<Category> child { get; set; }
    }

    public class Banner
    {
        public string id { get; set; }
        public string image { get; set; }
        public string name { get; set; }
    }

    public class News
    {
        public string id { get; set; }
        public string url { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public string created { get; set; }
        public string image { get; set; }
        public string coverimage { get; set; }
        public string thumbimage { get; set; }
    }

    /// <summary>A story as kept in the data file: a News plus the one category id it belongs to.</summary>
    public class StoredNews : News
    {
        public string catId { get; set; }

        public News ToNews()
        {
            return new News
            {
                id = id, url = url, title = title, body = body, created = created,
                image = image, coverimage = coverimage, thumbimage = thumbimage
            };
        }
    }

    /// <summary>The whole data file.</summary>
    public class NewsData
    {
        public List<Category> categories { get; set; }
        public List<Banner> banners { get; set; }
        public string facebook { get; set; }
        public string twitter { get; set; }
        public List<StoredNews> news { get; set; }
    }

    /// <summary>The FCM registration the app posts to api/customer.</summary>
    public class Customer
    {
        public string regid { get; set; }
        public string appversion { get; set; }
        public string email { get; set; }
        public string deviceid { get; set; }
        public string devicetype { get; set; }
    }
}
