/*
 * Holds a single-article reply: code, status and one News item.
 */
namespace TorteTra
{
    public class NewsDetailResponse
    {
        public int code { get; set; }

        public string status { get; set; }

        public News data { get; set; }
    }
}
