/*
 * Adapts an IGetResponseListener to the async connector. connectWithServer calls onStarted, then
 * starts a GET with this object as the IAsyncResponseListener. onHandleResponse passes the body on
 * to onFinished. The taskId is ignored, a failed request arrives as an empty string, and a null
 * listener receives no callbacks.
 */
namespace TorteTra
{
    public class GetResponseController : IAsyncResponseListener
    {
        HttpServerConnectorDto serverConnectorDto;
        IGetResponseListener listener;

        public GetResponseController(HttpServerConnectorDto serverConnectorDto, IGetResponseListener listener)
        {
            this.serverConnectorDto = serverConnectorDto;
            this.listener = listener;

        }

        public void connectWithServer()
        {
            if (listener != null)
            {
                listener.onStarted();
            }

            AsyncServerConnector serverConnector = new AsyncServerConnector(serverConnectorDto, this);
            serverConnector.connect(AsyncServerConnector.GET_REQUEST);
        }

        //IAsyncResponseListener
        public void onHandleResponse(string serverResponse, int taskId)
        {
            if (listener != null)
            {
                listener.onFinished(serverResponse);
            }
        }
    }
}
