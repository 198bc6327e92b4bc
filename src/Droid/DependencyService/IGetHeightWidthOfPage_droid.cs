using Android.Util;

[assembly: Xamarin.Forms.Dependency(typeof(TorteTra.Droid.DependencyService.IGetHeightWidthOfPage_droid))]
namespace TorteTra.Droid.DependencyService
{
    /// <summary>
    /// Screen size in pixels from the display metrics; pxToDp divides by the density, so on a
    /// 1080 px wide screen at density 3 the width is 360 dp.
    /// </summary>
    class IGetHeightWidthOfPage_droid : IGetHeightWidthOfPage
    {
        public int getScreenWidth()
        {
            return getDisplayMetrics().WidthPixels;
        }

        public int getScreenHeight()
        {
            return getDisplayMetrics().HeightPixels;
        }

        public int pxToDp(int px)
        {
            return (int)(px / getDisplayMetrics().Density);
        }

        private DisplayMetrics getDisplayMetrics()
        {
            return Xamarin.Forms.Forms.Context.Resources.DisplayMetrics;
        }
    }
}
