using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TorteTra
{
    /// <summary>
    /// List cell for a story with an image: the thumbnail beside title, date and brief.
    /// </summary>
    public class NewsWithImageViewCell : ViewCell
    {
        private CachedImage thumbImage;
        private CustomTruncLabel titleLabel;
        private Label dateLabel;
        private HtmlLabel newsBrief;

        public NewsWithImageViewCell()
        {
            int titleFontSize = 0;
            int newsBriefFontSize = 0;
            int dateLabelFontSize = 0;
            int maxTextLines = 0;
            int imageSize = 0;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                titleFontSize = 19;
                newsBriefFontSize = 17;
                dateLabelFontSize = 12;
                maxTextLines = 3;
                imageSize = 120;
            }
            else
            {
                titleFontSize = 17;
                newsBriefFontSize = 14;
                dateLabelFontSize = 10;
                maxTextLines = 2;
                imageSize = 90;
            }

            thumbImage = new CachedImage
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = imageSize,
                HeightRequest = imageSize,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.FromHex("efefef"),
                DownsampleToViewSize = true,
                LoadingPlaceholder = Device.OnPlatform("images/", "no_img.png", null),
                ErrorPlaceholder = Device.OnPlatform("images/", "error.png", null)
            };
            thumbImage.SetBinding(CachedImage.SourceProperty, "thumbimage");

            titleLabel = new CustomTruncLabel
            {
                VerticalOptions = LayoutOptions.Start,
                FontSize = titleFontSize,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("1296AB"),
                MaxLines = 2,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, "title");

            dateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = dateLabelFontSize,
                TextColor = Color.Black
            };
            dateLabel.SetBinding(Label.TextProperty, "created");

            newsBrief = new HtmlLabel
            {
                doTextClickable = false,
                doTruncate = true,
                doEllipsize = true,
                MaxLines = maxTextLines,
                FontSize = newsBriefFontSize,
                TextColor = Color.Black,
                lineSpacing = true,
            };
            newsBrief.SetBinding(Label.TextProperty, "newsBrief");

            StackLayout detailStackLayout = new StackLayout
            {
                Padding = new Thickness(0, 2, 4, 0),
                Spacing = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { titleLabel, dateLabel, newsBrief }
            };

            View = new ContentView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(8, 8, 8, 8),
                    Spacing = 8,
                    Children = { thumbImage, detailStackLayout }
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            var data = this.BindingContext as News;
            if (data == null)
            {
                return;
            }
            thumbImage.Source = data.thumbimage;
            titleLabel.Text = data.title;
            dateLabel.Text = data.created;
            newsBrief.Text = data.newsBrief;

            base.OnBindingContextChanged();
        }
    }
}
