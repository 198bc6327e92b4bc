/*
 * Holds an error reply: numeric code, status text and message.
 */
namespace TorteTra
{
    public class ErrorResponse
    {
        public int code { get; set; }

        public string status { get; set; }

        public string message { get; set; }
    }
}
