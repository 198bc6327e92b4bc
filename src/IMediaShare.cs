/*
 * Platform hooks to share text and to open a URL in a browser.
 */
namespace TorteTra
{
    public interface IMediaShare
    {
      void shareContent(string shareText);

      void openBrowser(string url);
    }
}
