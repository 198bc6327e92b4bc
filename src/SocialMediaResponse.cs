using SQLite;

namespace TorteTra
{
    /// <summary>
    /// Reply for the Facebook and Twitter links, where data is the link; the SocialMedia table keeps
    /// one row for each, Facebook first.
    /// </summary>
    [Table("SocialMedia")]
    public class SocialMediaResponse
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public string status { get; set; }

        public string data { get; set; }
    }
}
