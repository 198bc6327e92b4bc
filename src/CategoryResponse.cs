/*
 * Holds a category reply: status, code and the flat Category list.
 */
namespace TorteTra
{
    public class CategoryResponse
    {
        public string status { get; set; }

        public int code { get; set; }

        public System.Collections.Generic.List<Category> data { get; set; }
    }
}
