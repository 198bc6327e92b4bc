using System.Net.Http;
using System.Text;

namespace TorteTra
{
    public partial class AsyncServerConnector
    {
        /// <summary>
        /// Runs on the worker thread; a failed request or a non-success status throws, which connect
        /// turns into "".
        /// </summary>
        private string connectWithGetRequest()
        {
            using (HttpClient client = new HttpClient())
            {
                return client.GetStringAsync(serverConnectorDto.urlToConnect).Result;
            }
        }

        private string connectWithPostRequest()
        {
            using (HttpClient client = new HttpClient())
            {
                StringContent content = new StringContent(serverConnectorDto.postData, Encoding.UTF8, "application/json");
                HttpResponseMessage response = client.PostAsync(serverConnectorDto.urlToConnect, content).Result;
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
