using System.Collections.Generic;

namespace TorteTra
{
    /// <summary>
    /// Callback that receives the latest news list after a refresh.
    /// </summary>
    public interface OnRefreshListener
    {
        void onLatestNewsRefreshed(List<News> latestNews);
    }
}
