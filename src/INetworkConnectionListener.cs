/*
 * One query that reports whether a network connection is available.
 */
namespace TorteTra
{
    public interface INetworkConnectionListener
    {
        bool isNetworkAvailable();
    }
}
