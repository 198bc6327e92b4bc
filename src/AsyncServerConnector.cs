/*
 * Runs one HTTP request on a BackgroundWorker and reports the reply body to an
 * IAsyncResponseListener, together with the taskId given at construction. connect sends POST only
 * when passed POST_REQUEST; any other value means GET. Any exception from the request becomes an
 * empty string, so a listener sees "" both for a failure and for an empty reply.
 */
using System;
using System.ComponentModel;

namespace TorteTra
{
    public partial class AsyncServerConnector
    {
        static string TAG = "AsyncServerConnector";

        public static int GET_REQUEST = 1;
        public static int POST_REQUEST = 2;

        HttpServerConnectorDto serverConnectorDto;
        IAsyncResponseListener listener;

        public AsyncServerConnector(HttpServerConnectorDto serverConnectorDto, IAsyncResponseListener listener) : this(serverConnectorDto, listener, -1)
        {
        }
        /// <summary>
        /// Stays -1 when the two-argument constructor is used; it is handed back unchanged so one
        /// listener can tell several requests apart.
        /// </summary>
        int taskId = -1;
        public AsyncServerConnector(HttpServerConnectorDto serverConnectorDto, IAsyncResponseListener listener, int taskId)
        {
            this.serverConnectorDto = serverConnectorDto;
            this.listener = listener;
            this.taskId = taskId;
        }

        public AsyncServerConnector()
        {
        }

        public void connect(int requestMethod)
        {
            string _responseFromServer = "";

            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread, so the blocking request calls stay off the
            // caller's thread.
            backgroundWorker.DoWork += (sender, e) =>
            {
				AppLog.writeLog(TAG, "Getting data from server");
                try
                {
                    if (requestMethod == POST_REQUEST)
                    {
                        _responseFromServer = connectWithPostRequest();

                    }
                    else
                    {
                        _responseFromServer = connectWithGetRequest();
                    }
                }
                catch (Exception)
                {
                    _responseFromServer = "";
                }
                e.Result = _responseFromServer;
            };

            // BackgroundWorker raises this on the synchronization context that called
            // RunWorkerAsync when there is one, such as the UI thread. With a null listener the
            // result is dropped.
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                string backResult = (string)e.Result;
                if (listener != null)
                {
                    listener.onHandleResponse(backResult, taskId);
                }
            };
            backgroundWorker.RunWorkerAsync();
        }


    }
}
