using SQLite;

namespace TorteTra
{
    /// <summary>
    /// One story, as the server sends it and as the LatestNews table keeps it; newsBrief is made
    /// from the body for display and is not stored.
    /// </summary>
    [Table("LatestNews")]
    public class News
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public string id { get; set; }

        public string url { get; set; }

        public string title { get; set; }

        public string body { get; set; }

        public string created { get; set; }

        public string image { get; set; }

        public string coverimage { get; set; }

        public string thumbimage { get; set; }

        [Ignore]
        public string newsBrief { get; set; }
    }
}
