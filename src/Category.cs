using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace TorteTra
{
    [Table("Category")]
    public class Category
    {
        /// <summary>
        /// _id is the local row key; id is the server's identifier and is not unique here.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public string id { get; set; }

        public string term_id { get; set; }

        public string nepalias_en { get; set; }

        public string slug { get; set; }


        /// <summary>
        /// Not stored; the hierarchy is rebuilt from parentId and hasChild each time the cache is
        /// read. A null list in the server's reply leaves it empty.
        /// </summary>
        [Ignore, JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Category> child { get; set; } = new List<Category>();

        public bool hasChild { get; set; }

        public string parentId { get; set; }

    }
}
