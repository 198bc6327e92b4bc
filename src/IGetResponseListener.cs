/*
 * Callbacks for when a request starts and for its finished response text.
 */
namespace TorteTra
{
    public interface IGetResponseListener
    {
        void onStarted();
        void onFinished(string response);
    }
}
