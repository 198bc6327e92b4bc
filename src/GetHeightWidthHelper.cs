/*
 * Static shortcuts that resolve the platform IGetHeightWidthOfPage through DependencyService on
 * each call and forward screen size and pixel-to-dp conversion to it.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public class GetHeightWidthHelper
    {
        public GetHeightWidthHelper()
        {
        }
        public static int getScreenWidth()
        {
            return DependencyService.Get<IGetHeightWidthOfPage>().getScreenWidth();
        }

        public static int getScreenHeight()
        {
            return DependencyService.Get<IGetHeightWidthOfPage>().getScreenHeight();
        }

        public static int pxToDp(int px)
        {
            return DependencyService.Get<IGetHeightWidthOfPage>().pxToDp(px);
        }
    }
}
