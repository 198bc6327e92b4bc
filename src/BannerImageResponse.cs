/*
 * Holds a parsed banner reply: a code, a status and the list of BannerImage items, which ToString
 * labels as news.
 */
using System.Collections.Generic;

namespace TorteTra
{
    public class BannerImageResponse
    {
        public int code{ get; set; }

        public string status { get; set; }

        public List<BannerImage> data { get; set; }

		public override string ToString()
		{
			return string.Format("[BannerImageResponse: code={0}, status={1}, news={2}]", code, status, data);
		}
    }
}
