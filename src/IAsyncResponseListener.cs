/*
 * Callback that gets a response string together with the taskId it belongs to.
 */
namespace TorteTra
{
    public interface IAsyncResponseListener
    {
        void onHandleResponse(string response, int taskId);
    }
}
