/*
 * Shows a news dashboard page with a banner carousel that moves by itself every five seconds, and
 * a scrolling list of latest news under it. The constructor fills the banner and news collections,
 * adds the toolbar, builds the UI through initUi (which calls sliderUi to make the carousel), and
 * only then starts the slider timer that drives slide. Pull-to-refresh asks a
 * GetResponseController for the latest news and passes this page as its listener. The controller's
 * answer comes back in onFinished, which rebuilds the list, replaces the stored news in the
 * database and tells the OnRefreshListener. Leaving the page by the back button takes two presses
 * within three seconds.
 */
using CarouselView.FormsPlugin.Abstractions;
using System;
using System.Timers;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TorteTra
{
    public class DashboardPage : ContentPage, IGetResponseListener
    {
        private double screenWidth;
        private ObservableCollection<BannerImage> bannerList;
        private ObservableCollection<News> newsList;
        private List<BannerImage> bannerImageList;
        private CustomTimer sliderTimer;
        private System.Timers.Timer timer;
        /// <summary>
        /// True only in the three-second window after a first back press; onTimeElapsed clears it
        /// again.
        /// </summary>
        private bool canExit;
        /// <summary>
        /// Bounce state for slide: 0 means the carousel is moving toward higher positions and 1
        /// toward lower ones. It starts at 1 so the first tick at position 0 turns it forward.
        /// </summary>
        private int direction = 1;
        private static string TAG = "DashboardPage";
        CarouselViewControl carouselView;
        ListView newsListView;
        StackLayout noNetHeaderStack;
        DataTemplate imageNullTemplate;
        DataTemplate imageNotNullTemplate;

        string facebookLink, twitterLink;
        private DatabaseHelper dbHelper;
        private OnRefreshListener listener;

        /// <summary>
        /// Order matters: sliderTimer is made only after initUi has built carouselView, because
        /// slide reads carouselView.Position on every tick.
        /// </summary>
        public DashboardPage(List<BannerImage> bannerImageList, List<News> latestNewsList,
                             string fb, string twitter, OnRefreshListener listener)
        {
            bannerList = new ObservableCollection<BannerImage>();
            newsList = new ObservableCollection<News>();
            this.listener = listener;
            this.bannerImageList = bannerImageList;
            facebookLink = fb;
            twitterLink = twitter;
            addToBannerList();
            addToNewsList(latestNewsList);
            addToolbarItems();
            initUi();
            if (bannerList != null)
            {
                sliderTimer = new CustomTimer(TimeSpan.FromMilliseconds(5000), slide);
                sliderTimer.Start();
            }
        }
        private void addToolbarItems()
        {
            ToolbarItem fbItem = new Xamarin.Forms.ToolbarItem
            {
                Text = "Facebook",
                Icon = Device.OnPlatform("images/ic_fb.png", "ic_fb.png", null),
                Order = ToolbarItemOrder.Primary
            };
            ToolbarItem twitterItem = new Xamarin.Forms.ToolbarItem
            {
                Text = "Twitter",
                Icon = Device.OnPlatform("images/ic_twitter.png", "ic_twitter.png", null),
                Order = ToolbarItemOrder.Primary
            };

            ToolbarItem settingItem = new Xamarin.Forms.ToolbarItem
            {
                Text = "Settings",
                Icon = Device.OnPlatform("images/ic_action_settings.png", "ic_action_settings.png", null),
                Order = ToolbarItemOrder.Primary
            };


            fbItem.Clicked += facebookItem_clicked;
            twitterItem.Clicked += twitterItem_clicked;
            settingItem.Clicked += settingItem_clicked;

            this.ToolbarItems.Add(fbItem);
            this.ToolbarItems.Add(twitterItem);
            this.ToolbarItems.Add(settingItem);
        }

        private async void settingItem_clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        private void twitterItem_clicked(object sender, EventArgs e)
        {
            ShareContentHelper.OpenInBrowser(twitterLink);
        }

        private void facebookItem_clicked(object sender, EventArgs e)
        {
            ShareContentHelper.OpenInBrowser(facebookLink);
        }

        void addToNewsList(List<News> latestNewsList)
        {
            foreach (var item in latestNewsList)
            {
                string date = "";
                if (Regex.IsMatch(item.created, "[A-Za-z]"))
                {
                    date = item.created;
                }
                else
                {
                    date = DateConverter.getConvertedDate(item.created);
                }

                // Makes a new News for each item instead of reusing the input, so the shown
                // created value and the derived newsBrief do not change the caller's objects.
                News news = new News
                {
                    id = item.id,
                    url = item.url,
                    title = item.title,
                    body = item.body,
                    created = date,
                    image = item.image,
                    coverimage = item.coverimage,
                    thumbimage = item.thumbimage,
                    newsBrief = ReplaceHtmlTagsHelper.removeNewLine(item.body)
                };
                newsList.Add(news);
            }
        }

        void addToBannerList()
        {
            foreach (var item in bannerImageList)
            {
                bannerList.Add(item);
            }

        }
        /// <summary>
        /// Moves the carousel one step in a ping-pong pattern, with the direction flipping at each
        /// end. With three banners the positions go 0, 1, 2, 1, 0, 1 and so on. The loop only finds
        /// the index equal to the current Position and applies the first matching rule.
        /// </summary>
        private void slide()
        {
            int count = bannerList.Count;
            for (int i = 0; i < count; i++)
            {
                // The i == 0 cases are checked before the last-index case, so with a single banner
                // the loop breaks and never sets Position to -1. An empty list skips the loop
                // entirely.
                if (i == 0 && i == carouselView.Position && direction == 0)
                {
                    if (count <= 1)
                    {
                        break;
                    }
                    carouselView.Position = 1;
                    break;
                }
                if (i == 0 && i == carouselView.Position && direction == 1)
                {
                    if (count <= 1)
                    {
                        break;
                    }
                    carouselView.Position = 1;
                    direction = 0;
                    break;
                }

                // At the last index the step goes back one and direction becomes 1. With two
                // banners this alternates with the start case: 1 goes to 0, then 0 goes to 1.
                if (i == count - 1 && i == carouselView.Position)
                {
                    carouselView.Position = i - 1;
                    direction = 1;
                    break;
                }
                if (i != count - 1 && i == carouselView.Position && direction == 0)
                {
                    carouselView.Position = i + 1;
                    break;
                }
                if (i != count - 1 && i == carouselView.Position && direction == 1)
                {
                    carouselView.Position = i - 1;
                    break;
                }
            }
        }
        void initUi()
        {
            sliderUi();
            // NewsTemplateSelector picks between these two cell types per item, one layout for
            // news with an image and one for news without.
            imageNotNullTemplate = new DataTemplate(typeof(NewsWithImageViewCell));
            imageNullTemplate = new DataTemplate(typeof(NewsViewCell));
            newsListView = new ListView(ListViewCachingStrategy.RetainElement)
            {

                BackgroundColor = Color.White,
                ItemTemplate = new NewsTemplateSelector
                {
                    imageNullTemplate = imageNullTemplate,
                    imageNotNullTemplate = imageNotNullTemplate
                },
                ItemsSource = newsList,
                SeparatorVisibility = SeparatorVisibility.Default,
                HasUnevenRows = true
            };

            noNetHeaderStack = new StackLayout()
            {
                BackgroundColor = Color.FromHex("FC624E"),
                IsVisible = false,
                IsEnabled = false,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            new Image
                            {
                                Source = Device.OnPlatform("images/ic_no_net_white.png", "ic_no_net_white.png", null),
                                Aspect=Aspect.AspectFit,
                                HeightRequest = Device.OnPlatform(30,30,0),
                                WidthRequest = Device.OnPlatform(30,30,0)
                            },
                            new Label
                            {
                                Text="  No internet connection.",
                                VerticalTextAlignment = TextAlignment.Center,
                                TextColor = Color.White,
                                FontSize = 16
                            }
                        }
                    }
                }
            };
            // to refresh on pull
            newsListView.IsRefreshing = false;
            // The refresh command sets IsRefreshing itself. When there is a network it stays true
            // until onFinished resets it; without a network it is cleared at once and the no-net
            // banner flashes.
            newsListView.IsPullToRefreshEnabled = true;
            newsListView.RefreshCommand = new Command(() => {
                newsListView.IsRefreshing = true;
                if (NetworkConnectionHelper.isNetworkAvailable())
                {
                    getNewsList(true);
                }
                else
                {
                    newsListView.IsRefreshing = false;
                    displayNoNet();
                }
            });

            newsListView.ItemSelected += (sender, e) =>
            {
                var item = e.SelectedItem as News;
                if (item != null)
                {
                    // Opens the article together with up to five neighbouring items from
                    // getFiveNews, so the detail page gets a small window of related news.
                    Navigation.PushAsync(new NewsContentPage(item, getFiveNews(item),""));
                }
                ((ListView)sender).SelectedItem = null;
            };
            // The empty-list footer is added only here, at build time, from the list given to the
            // constructor.
            if (newsList.Count == 0)
            {
                newsListView.Footer = new StackLayout()
                {
                    Children =
                    {
                       new Label
                       {
                           HorizontalTextAlignment=TextAlignment.Center,
                           Text="No news to load."
                       }
                    }
                };
            }
            Content = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Children =
                {
                    newsListView
                }
            };

            // The no-net banner and the carousel sit in the list header, so they scroll away with
            // the news instead of staying fixed above it.
            newsListView.Header = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Children =
                {
                    noNetHeaderStack,
                    carouselView
                }
            };
        }

        void sliderUi()
        {
            //calculate height for every device, banner is 3:4=>height:width
            screenWidth = GetHeightWidthHelper.pxToDp(GetHeightWidthHelper.getScreenWidth());
            double imageHeight = 0.75 * screenWidth;

            DataTemplate bannerTemplate = new DataTemplate(() =>
            {
                var content = new Grid();
                content.RowSpacing = 0;
                // A star row and an auto row; the image spans both (SetRowSpan below) while the
                // caption sits in the auto row, so the caption overlays the bottom of the image.
                content.RowDefinitions.Add(
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                content.RowDefinitions.Add(
                    new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

                content.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = imageHeight,
                    BackgroundColor = Color.FromHex("efefef"),
                    DownsampleToViewSize = true,
                    DownsampleUseDipUnits = true,
                    FadeAnimationEnabled = true,
                    RetryDelay = 2000,
                    RetryCount = 2,
                    LoadingPlaceholder = Device.OnPlatform("images/noimg.png", "no_img.png", null),
                    ErrorPlaceholder = Device.OnPlatform("images/noimg.png", "error.png", null)
                };

                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromHex("801296ab"),
                    Padding = new Thickness(16, 8, 4, 4),
                    Spacing = 2,
                };
                double fontSize;
                if (Device.Idiom ==TargetIdiom.Tablet)
                {
                    fontSize = 24;
                }
                else
                {
                    fontSize = 16;
                }
                var title = new CustomTruncLabel
                {
                    FontSize = fontSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    HeightRequest = (fontSize * 2) + 6,
                    MaxLines = 2,
                };
                layout.Children.Add(title);

                content.Children.Add(image, 0, 0);
                Grid.SetRowSpan(image, 2);
                content.Children.Add(layout, 0, 1);

                //binding data from json to controls
                image.SetBinding(CachedImage.SourceProperty, "image");
                title.SetBinding(Label.TextProperty, "name");

                //for click event in slider view item
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += onSliderViewTapped;
                layout.GestureRecognizers.Add(tapGestureRecognizer);
                // One recognizer instance serves both the image and the caption strip, so a tap on
                // either area goes to onSliderViewTapped.
                image.GestureRecognizers.Add(tapGestureRecognizer);

                return new ContentView { Content = content };
            });

            carouselView = new CarouselViewControl
            {
                Position = 0,
                HeightRequest = imageHeight,
                ItemTemplate = bannerTemplate,
                ItemsSource = bannerList,
                ShowArrows = true,
                ShowIndicators = true,
                CurrentPageIndicatorTintColor = Color.FromHex("1296AB"),
                IndicatorsShape = IndicatorsShape.Circle,
                IndicatorsTintColor = Color.FromHex("efefef")
            };
            carouselView.PositionSelected += (sender, arg) =>
            {
                // Every position change, including those made by slide itself, is followed by a
                // Stop and Start of the slider timer. This handler runs only once sliderTimer
                // exists, because Position is set to 0 in the initializer before the handler is
                // attached.
                sliderTimer.Stop();
                sliderTimer.Start();

            };
        }

        void onSliderViewTapped(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shows the red no-internet header for two seconds and then hides it again; the await
        /// keeps the UI free during the wait.
        /// </summary>
        async void displayNoNet()
        {
            noNetHeaderStack.IsEnabled = true;
            noNetHeaderStack.IsVisible = true;
            await Task.Delay(2000);
            noNetHeaderStack.IsEnabled = false;
            noNetHeaderStack.IsVisible = false;

        }
        private void getNewsList(bool isRefreshed)
        {
            // Passes this page as the listener, so the server response arrives in onStarted and
            // onFinished below.
            GetResponseController responseController = new GetResponseController(new HttpServerConnectorDto
            {
                urlToConnect = ApiConstants.URL_GET_LATEST_NEWS
            }, this);
            responseController.connectWithServer();
        }

        /// <summary>
        /// Returns up to five items around the selected one, taken from the current newsList. With
        /// 10 items: position 1 gives items 0 to 4, position 5 gives 3 to 7, and position 8 gives 5
        /// to 9. With five or fewer items the whole list is copied.
        /// </summary>
        List<News> getFiveNews(News newsSelected)
        {
            List<News> dataList = new List<News>();
            // An id that is not found leaves position at 0, which falls into the first-five
            // branch.
            int position = 0;
            if (newsList.Count > 5)
            {
                //position of news
                for (int i = 0; i < newsList.Count; i++)
                {
                    if (newsSelected.id.Equals(newsList[i].id))
                    {
                        position = i;
                        break;
                    }
                }
                if (position <= 2)
                {
                    int j = 0;
                    try
                    {
                        foreach (var news in newsList)
                        {
                            if (j < 5)
                            {
                                dataList.Add(news);
                            }
                            j++;

                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.writeLog(TAG, "Exception::position<=2::" + ex.Message);
                    }

                }
                else if (newsList.Count - position > 2)
                {
                    try
                    {
                        for (int i = position - 2; i <= position + 2; i++)
                        {
                            dataList.Add(newsList[i]);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.writeLog(TAG, "Exception::if (newsList.Count - position >= 2)" + ex.Message);
                    }

                }
                else
                {
                    try
                    {
                        // Near the end it collects the last five items backward and then reverses
                        // them, so they come back in list order.
                        for (int i = newsList.Count - 1; i >= newsList.Count - 5; i--)
                        {
                            dataList.Add(newsList[i]);
                        }
                        dataList.Reverse();
                    }
                    catch (Exception ex)
                    {
                        AppLog.writeLog(TAG, "Exception::else (newsList.Count - position >= 4)" + ex.Message);
                    }
                }
            }
            else
            {
                dataList = newsList.ToList();
            }

            return dataList;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Each press starts a one-shot three-second timer whose end clears canExit, so a
            // second press counts only inside that window.
            timer = new System.Timers.Timer(3000);
            timer.Elapsed += new ElapsedEventHandler(onTimeElapsed);
            timer.AutoReset = false;
            timer.Start();

            if (!canExit)
            {
                ShowToastHelper.showToast("Press back button again to exit.");
            }

            if (canExit)
            {
                timer.Elapsed -= new ElapsedEventHandler(onTimeElapsed);
                timer.Dispose();
                timer.Stop();
                // Second press within the window: the timer is released and the default back
                // handling runs, which leaves the page.
                return base.OnBackButtonPressed();
            }
            canExit = true;
            // Returning true on the first press consumes the back event, so the page stays.
            return true;
        }

        private void onTimeElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs when the three-second window ends, so the next back press is treated as a first
            // press again.
            timer.Elapsed -= new ElapsedEventHandler(onTimeElapsed);
            canExit = false;
            timer.Dispose();
        }

        //to get latest news callback
        public void onStarted()
        {
        }

        public void onFinished(string response)
        {
            // Refreshing is cleared first so the spinner stops whether the parse succeeds or
            // fails.
            newsListView.IsRefreshing = false;
            try
            {
                NewsResponse newsResponse = JsonConvert.DeserializeObject<NewsResponse>(response);
                if (newsResponse != null)
                {
                    // This local shadows the newsList field, which is why the field is written as
                    // this.newsList below. If data is null, the Count check throws and the catch
                    // shows the error toast.
                    List<News> newsList = newsResponse.data;
                    if (newsList.Count > 0)
                    {
                        // A new collection is built and ItemsSource is assigned again, instead of
                        // changing the old collection in place.
                        this.newsList = new ObservableCollection<News>();
                        addToNewsList(newsList);
                        newsListView.ItemsSource = this.newsList;
                        // Only a non-empty response replaces the stored news and goes to the
                        // listener; an empty one keeps both the shown list and the database as
                        // they were.
                        insertLatestNewsIntoDb(newsList); // save data in database
                        ShowToastHelper.showToast("Latest news refreshed!!");
                        if (listener != null)
                        {
                            listener.onLatestNewsRefreshed(newsList);
                        }
                    }
                    else
                    {
                        ShowToastHelper.showToast("news not found");
                    }
                }
                else
                {
                    ShowToastHelper.showToast("Error refreshing news.");
                }
            }
            catch (Exception)
            {
                ShowToastHelper.showToast("Error refreshing news.");
            }


        }

        /// <summary>
        /// Existing rows are cleared before the inserts, so the refreshed list replaces the stored
        /// news instead of being added after it.
        /// </summary>
        void insertLatestNewsIntoDb(List<News> latestNewsList)
        {
            dbHelper = new DatabaseHelper();

            if (!dbHelper.isNewsTableEmpty())
            {
                dbHelper.truncateNewsTable();
            }
            foreach (var news in latestNewsList)
            {
                dbHelper.insertIntoNewsTable(news);
            }
        }

    }
}
