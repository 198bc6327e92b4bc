/*
 * Exposes the screen size as ints and converts pixels to dp.
 */
namespace TorteTra
{
    public interface IGetHeightWidthOfPage
    {
        int getScreenWidth();

        int getScreenHeight();

        int pxToDp(int px);

    }
}
