/*
 * Carries the target URL and the optional POST body for one request; both are plain backing fields
 * that stay null until set.
 */
namespace TorteTra
{
    public class HttpServerConnectorDto
    {
        private string url;
        private string tempPostData;

        public HttpServerConnectorDto()
        {
        }

        public string urlToConnect
        {
            get { return url; }
            set { url = value; }
        }

        public string postData
        {
            get { return tempPostData; }
            set { tempPostData = value; }
        }

    }
}
