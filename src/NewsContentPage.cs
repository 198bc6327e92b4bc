/*
 * Shows one news item in full (optional cover image, title, date, HTML body and a button that
 * opens its web page) above a list of related items. initUi builds the whole item view as the
 * header of a ListView whose rows come from the related list passed in. Tapping a related row
 * replaces the news field and runs initUi again, so the page is rebuilt while the related list
 * stays the same. The share item and the browser button read the news field when tapped, so they
 * always follow the item on screen. Appearing and disappearing send the IsGestureEnabled_False and
 * IsGestureEnabled_True messages.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TorteTra
{
    public class NewsContentPage : ContentPage
    {
        private Label titleLabel;
        private ListView newsListView;
        /// <summary>
        /// The item on screen now. It is replaced when a related row is tapped, and handlers read
        /// it at tap time rather than capturing it.
        /// </summary>
        private News news;
        /// <summary>
        /// Related items shown under the item. Set once in the constructor and reused by every
        /// rebuild.
        /// </summary>
        private List<News> newsList;
        /// <summary>
        /// Kept as a field so the Success handler can resize it. It is only put in the layout when
        /// the current item has a non-empty image.
        /// </summary>
        private CachedImage coverImage;
        private DataTemplate imageNullTemplate;
        private DataTemplate imageNotNullTemplate;

        public NewsContentPage(News news, List<News> newsList, string title)
        {
            Title = "  " + title;

            this.news = news;
            this.newsList = newsList;

            initUi();
            addToolbarItems();
        }

        private void initUi()
        {
            // Screen width in device-independent units, used both as the cover's width and as the
            // basis for its height.
            int screenWidth = GetHeightWidthHelper.pxToDp(GetHeightWidthHelper.getScreenWidth());

            // The cover is only built when image is set, though its Source is coverimage.
            if (!string.IsNullOrEmpty(news.image))
            {
                coverImage = new CachedImage
                {
                    BackgroundColor = Color.FromHex("efefef"),
                    Source = news.coverimage,
                    Aspect = Aspect.AspectFill,
                    WidthRequest = screenWidth,
                    DownsampleToViewSize = true,
                    DownsampleUseDipUnits = true,
                    FadeAnimationEnabled = true,
                    RetryDelay = 4000,
                    RetryCount = 2,
                    LoadingPlaceholder = Device.OnPlatform<string>(
                            "images/noimg.png",
                            "no_img.png",
                            null),
                    ErrorPlaceholder = Device.OnPlatform<string>(
                            "images/noimg.png",
                            "error.png",
                            null)
                };

                // After loading, the height keeps the original aspect ratio at full screen width.
                // For example, a 1200 by 800 image on a 360-wide screen gets 360 * 800 / 1200 =
                // 240.
                coverImage.Success += (sender, e) =>
                {
                    int imageHeight = e.ImageInformation.OriginalHeight;
                    int imageWidth = e.ImageInformation.OriginalWidth;

                    double height = screenWidth * ((double)imageHeight / imageWidth);
                    coverImage.HeightRequest = height;
                };
            }

            int titleFontSize, dateFontSize, contentFontSize, headerFontSize;

            // Tablets get a larger size for every text element; phones use the smaller set.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                titleFontSize = 30;
                dateFontSize = 16;
                contentFontSize = 24;
                headerFontSize = 22;
            }
            else
            {
                titleFontSize = 26;
                dateFontSize = 12;
                contentFontSize = 18;
                headerFontSize = 20;
            }

            titleLabel = new Label
            {
                Text = news.title,
                TextColor = Color.FromHex("1296AB"),
                FontAttributes = FontAttributes.Bold,
                FontSize = titleFontSize,
            };

            Label dateLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = dateFontSize,
                TextColor = Color.FromHex("212121"),
                Text = news.created,
            };

            // The body is HTML. MaxLines 1000 with truncation and ellipsis turned off lets long
            // bodies show in full.
            HtmlLabel contentLabel = new HtmlLabel
            {
                FontSize = contentFontSize,
                TextColor = Color.FromHex("212121"),
                doTextClickable = true,
                doTruncate = false,
                doEllipsize = false,
                Text = news.body,
                MaxLines = 1000,
                lineSpacing = true,
            };

            StackLayout headerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
            };

            // Repeats the image test so that a cover left in the field by a previously shown item
            // is not added for an item without an image.
            if (!string.IsNullOrEmpty(news.image))
            {
                headerStack.Children.Add(coverImage);
            }

            StackLayout contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(12, 16, 12, 12),
                Spacing = 4,
            };

            BoxView headerBox = new BoxView
            {
                Color = Color.FromHex("212121"),
                HeightRequest = 1,
            };

            Label relatedLabel = new Label
            {
                Text = " You may like",
                TextColor = Color.FromHex("212121"),
                FontSize = headerFontSize,
            };

            BoxView headerBox2 = new BoxView
            {
                Color = Color.FromHex("212121"),
                HeightRequest = 0.5,
            };

            // Rows with and without images use different cells, and NewsTemplateSelector picks one
            // of these two templates for each item.
            imageNotNullTemplate = new DataTemplate(typeof(NewsWithImageViewCell));
            imageNullTemplate = new DataTemplate(typeof(NewsViewCell));

            newsListView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                ItemTemplate = new NewsTemplateSelector()
                {
                    imageNullTemplate = imageNullTemplate,
                    imageNotNullTemplate = imageNotNullTemplate
                },
                ItemsSource = newsList,
                SeparatorVisibility = SeparatorVisibility.Default,
                BackgroundColor = Color.White,
                HasUnevenRows = true
            };

            // A tapped related item is shown on this same page rather than pushed as a new one:
            // the field is swapped and the whole UI rebuilt, replacing this list view.
            newsListView.ItemSelected += (sender, e) =>
            {
                News news = (News)e.SelectedItem;

                // Clearing SelectedItem below raises ItemSelected again with null, and this test
                // ignores that second call.
                if (news != null)
                {
                    this.news = news;
                    initUi();
                }

                ((ListView)sender).SelectedItem = null; // de-select the row
            };

            StackLayout spacerStack = new StackLayout
            {
                HeightRequest = 24,
            };

            StackLayout dateStack = new StackLayout
            {
                Padding = new Thickness(0, 8, 0, 8),
                Children = {
                    dateLabel
                }
            };

            Button browserButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "View news in website",
                TextColor = Color.FromHex("1296AB"),
                FontSize = 16,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 0
            };

            browserButton.Clicked += (sender, e) =>
            {
                // Reads the news field at tap time, so after a related item is shown this opens
                // that item's url.
                ShareContentHelper.OpenInBrowser(news.url);
            };

            StackLayout browserButtonStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 16, 0, 8),
                Children = {
                    browserButton
                }
            };

            // The order here is the visual order under the cover: title, date, body, browser
            // button, spacer, then the divider-framed "You may like" heading above the related
            // rows.
            contentStack.Children.Add(titleLabel);
            contentStack.Children.Add(dateStack);
            contentStack.Children.Add(contentLabel);
            contentStack.Children.Add(browserButtonStack);
            contentStack.Children.Add(spacerStack);
            contentStack.Children.Add(headerBox);
            contentStack.Children.Add(relatedLabel);
            contentStack.Children.Add(headerBox2);

            headerStack.Children.Add(contentStack);

            // Putting the item in the list header makes it scroll together with the related rows
            // as one view.
            newsListView.Header = headerStack;

            Content = newsListView;
        }

        private void addToolbarItems()
        {
            ToolbarItem shareItem = new ToolbarItem
            {
                Icon = Device.OnPlatform<string>(
                        "images/share.png",
                        "ic_share.png",
                        null),
                Text = "Share",
            };

            shareItem.Clicked += onShareItemClicked;

            ToolbarItems.Add(shareItem);
        }

        private void onShareItemClicked(object sender, EventArgs e)
        {
            // Shares the url of whichever item is on screen when tapped.
            ShareContentHelper.ShareContent(news.url);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sent on every appearance. OnDisappearing sends the matching IsGestureEnabled_True
            // message.
            MessagingCenter.Send<string>("false", "IsGestureEnabled_False");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send<string>("true", "IsGestureEnabled_True");
        }
    }
}
