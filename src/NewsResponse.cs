/*
 * Holds a news-list reply: code, status, the News items and a count.
 */
using System.Collections.Generic;

namespace TorteTra
{
    public class NewsResponse
    {
        public int code { get; set; }

        public string status { get; set; }

        public List<News> data { get; set; }

        public int count { get; set; }

    }
}
