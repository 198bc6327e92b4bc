/*
 * One banner stored as a row of the BannerImage table, keyed by the auto-incremented _id rather
 * than id.
 */
using SQLite;

namespace TorteTra
{
    [Table("BannerImage")]
    public class BannerImage
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public string id { get; set; }

        public string image { get; set; }

        public string name { get; set; }
    }
}
