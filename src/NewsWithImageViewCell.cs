/*
 * Wraps the text view made by NewsViewCell in a horizontal row led by a square thumbnail bound to
 * the item's thumbimage.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TorteTra
{
    /// <summary>
    /// List cell for a story with an image: the thumbnail beside NewsViewCell's title, date and
    /// brief.
    /// </summary>
    public class NewsWithImageViewCell : NewsViewCell
    {
        public NewsWithImageViewCell()
        {
            int imageSize = 0;
            // Tablets get a 120-unit square and every other idiom gets 90.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                imageSize = 120;
            }
            else
            {
                imageSize = 90;
            }

            // Device.OnPlatform takes its values in iOS, Android, Windows Phone order, so on
            // Windows Phone neither placeholder is set.
            CachedImage thumbImage = new CachedImage
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = imageSize,
                HeightRequest = imageSize,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.FromHex("efefef"),
                DownsampleToViewSize = true,
                LoadingPlaceholder = Device.OnPlatform("images/noimg.png", "no_img.png", null),
                ErrorPlaceholder = Device.OnPlatform("images/noimg.png", "error.png", null)
            };
            thumbImage.SetBinding(CachedImage.SourceProperty, "thumbimage");

            // The base constructor has already run, so View still holds its text layout; it has to
            // be read here before the new row replaces it.
            View textView = View;
            textView.HorizontalOptions = LayoutOptions.FillAndExpand;
            View = new ContentView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(8, 0, 0, 0),
                    Spacing = 0,
                    Children = { thumbImage, textView }
                }
            };
        }
    }
}
