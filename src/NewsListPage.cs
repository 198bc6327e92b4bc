/*
 * Shows one category's news as a pull-to-refresh list that loads ten items per request and fetches
 * the next page when the second-to-last row appears. getPost sends each request through
 * GetResponseController with this page as listener. It records in isRefreshed and firstLoad
 * whether the request is a first load, refresh or next page, and onStarted and onFinished branch
 * on those fields. A first-load failure replaces the page with a message and a reload button;
 * later failures show a toast or a two-second banner. Tapping a row pushes NewsContentPage with up
 * to five nearby items.
 */
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorteTra
{
    public class NewsListPage : ContentPage, IGetResponseListener
    {
        private ListView newsListView;
        /// <summary>
        /// Handle returned by ProgressDialogHelper on first load, passed back to dismiss the dialog
        /// in onFinished.
        /// </summary>
        private object progressDialog;
        private Button reloadButton;
        private ActivityIndicator footerLoading;
        /// <summary>
        /// Mode of the latest getPost call. onStarted and onFinished read it to choose which
        /// spinner to show and how to handle the result.
        /// </summary>
        private bool isRefreshed, firstLoad;
        /// <summary>
        /// offset is the start index of the last requested page. totalNews is the total the server
        /// reported, used to stop paging.
        /// </summary>
        private int offset, totalNews;
        /// <summary>
        /// Backing collection of the list. First load and refresh replace it with a new instance,
        /// so ItemsSource must be set again afterwards.
        /// </summary>
        private ObservableCollection<News> newsList;
        private Category category;
        private static string TAG = "NewsListPage";
        /// <summary>
        /// Red "No internet connection." banner that displayNoNet shows briefly as the list header
        /// or footer.
        /// </summary>
        private StackLayout noNetStack;
        private DataTemplate imageNullTemplate;
        private DataTemplate imageNotNullTemplate;

        public NewsListPage(Category category)
        {
            Title = "  " + category.nepalias_en;
            BackgroundColor = Color.White;
            newsList = new ObservableCollection<News>();
            this.category = category;

            addToolbarItems();
            initLoadingNews();
        }

        /// <summary>
        /// The reload button also calls this. It rebuilds the list view, then either requests the
        /// first page or shows the no-network screen.
        /// </summary>
        private void initLoadingNews()
        {            
            initUi();

            if (NetworkConnectionHelper.isNetworkAvailable())
            {
                getPost(false, true);
            }
            else
            {
                noNetworkErrorUi();
            }
        }

        private void addToolbarItems()
        {
            ToolbarItem homeItem = new ToolbarItem
            {
                Text = "Home",
                Order = ToolbarItemOrder.Primary,
                Icon = Device.OnPlatform<string>
                        (
                            "images/ic_home.png",
                            "ic_home.png",
                            null
                        )
            };

            ToolbarItems.Add(homeItem);

            homeItem.Clicked += onHomeItemClicked;
        }

        private void onHomeItemClicked(object sender, EventArgs e)
        {
            // Sends the same "Dashboard Tapped" message as the back button; the page does nothing
            // else itself.
            MessagingCenter.Send<NewsListPage, string>(this, "Dashboard Tapped", "Dashboard");
        }

        private void initUi()
        {
            imageNotNullTemplate = new DataTemplate(typeof(NewsWithImageViewCell));
            imageNullTemplate = new DataTemplate(typeof(NewsViewCell));

            newsListView = new ListView
            {
                ItemTemplate = new NewsTemplateSelector()
                {
                    imageNullTemplate = imageNullTemplate,
                    imageNotNullTemplate = imageNotNullTemplate
                },
                ItemsSource = newsList,
                SeparatorVisibility = SeparatorVisibility.Default,
                HasUnevenRows = true,
            };

            newsListView.IsRefreshing = false;
            newsListView.IsPullToRefreshEnabled = true;
            // Pull-to-refresh reloads from offset 0. It is stopped at once while the footer
            // spinner shows a next page loading, so a refresh doesn't overwrite the mode fields of
            // that request.
            newsListView.RefreshCommand = new Command(() =>
            {
                newsListView.IsRefreshing = true;

                if(footerLoading.IsVisible == false)
                {
                    if(NetworkConnectionHelper.isNetworkAvailable())
                        getPost(true, false);
                    else 
                    {
                        newsListView.IsRefreshing = false;
                        // Without network, the refresh spinner stops and the banner shows in the
                        // header for two seconds.
                        displayNoNet(false);
                    }
                }
                else
                {
                    newsListView.IsRefreshing = false;
                }
            });

            newsListView.ItemSelected += (sender, e) =>
            {
                News selectedNews = (News)e.SelectedItem;

                if (selectedNews != null)
                {
                    // The related list is a window of up to five items around the tapped one, as
                    // chosen by getFiveNews.
                    Navigation.PushAsync(new NewsContentPage(selectedNews, getFiveNews(selectedNews), category.nepalias_en));
                }

                ((ListView)sender).SelectedItem = null; // de-select the row
            };

            if (newsList == null)
            {
                newsListView.Footer = new StackLayout
                {
                    Children = {
                        new Label {
                            HorizontalTextAlignment = TextAlignment.Center,
                            Text = "No news to load.",
                        }
                    }
                };
            }

            newsListView.ItemAppearing += onItemAppearing;

            // Footer spinner shown while a next page loads. Its IsRunning also blocks further page
            // requests in onItemAppearing.
            footerLoading = new ActivityIndicator
            {
                Color = Color.FromHex("1296ab"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                IsRunning = false,
                HeightRequest = 32,
            };

            noNetStack = new StackLayout
            {
                BackgroundColor = Color.FromHex("FC624E"),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children = {
                            new Image {
                                Source = Device.OnPlatform<string>(
                                "images/ic_no_net_white.png",
                                "ic_no_net_white.png",
                                null),
                                Aspect = Aspect.AspectFit,
                                HeightRequest = Device.OnPlatform<int>(30, 30, 0),
                                WidthRequest = Device.OnPlatform<int>(30, 30, 0),
                        },
                            new Label {
                                Text = "  No internet connection.",
                                VerticalTextAlignment = TextAlignment.Center,
                                TextColor = Color.White,
                                FontSize = 16,
                            }
                        }
                    }
                }
            };

            StackLayout newsListStack = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Children = {
                    newsListView,
                }
            };

            Content = newsListStack;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sent each time the list appears, undoing the IsGestureEnabled_False that
            // NewsContentPage sends.
            MessagingCenter.Send<string>("true", "IsGestureEnabled_True");
        }

        /// <summary>
        /// Picks up to five items around the selected one, in list order. With five or fewer items,
        /// all are copied. Otherwise the selected index is found (0 if the id is absent). Indices 0
        /// to 2 give the first five. If more than two items follow, the five centred on it are
        /// taken, for example index 5 of 10 gives 3 to 7. Otherwise the last five are taken.
        /// </summary>
        private List<News> getFiveNews(News newsSelected)
        {
            List<News> newsList = new List<News>();
            int position = 0;

            if (this.newsList.Count > 5)
            {
                for (int i = 0; i < this.newsList.Count; i++)
                {
                    if (newsSelected.id.Equals(this.newsList[i].id))
                    {
                        position = i;
                        break;
                    }
                }

                if (position <= 2)
                {
                    int count = 0;
                    try
                    {
                        foreach (News news in this.newsList)
                        {
                            if (count < 5)
                            {
                                newsList.Add(news);
                            }

                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.writeLog(TAG, "Exception::position<=2::" + ex.Message);
                    }
                }
                else if ((this.newsList.Count - position) > 2)
                {
                    try
                    {
                        for (int i = position - 2; i <= position + 2; i++)
                        {
                            newsList.Add(this.newsList[i]);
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
                        // Collects the last five backwards, for example indices 9 down to 5 of 10.
                        // The Reverse below puts them back in list order.
                        for (int i = this.newsList.Count - 1; i >= this.newsList.Count - 5; i--)
                        {
                            newsList.Add(this.newsList[i]);
                        }

                        newsList.Reverse();
                    }
                    catch (Exception ex)
                    {
                        AppLog.writeLog(TAG, "Exception::else (newsList.Count - position >= 4)" + ex.Message);
                    }
                }
            }
            else
            {
                newsList = this.newsList.ToList();
            }

            return newsList;
        }

        /// <summary>
        /// Refresh and first load start again from offset 0, and each later call moves on by 10, so
        /// offset is always the start of the page just asked for. A page that fails moves it back.
        /// </summary>
        private void getPost(bool isRefreshed, bool firstLoad)
        {
            this.isRefreshed = isRefreshed;
            this.firstLoad = firstLoad;

            if (isRefreshed || firstLoad)
            {
                offset = 0;
            }
            else if (!firstLoad && !isRefreshed)
            {
                offset = offset + 10;
            }

            HttpServerConnectorDto serverConnectorDto = new HttpServerConnectorDto();
            // Offset and category id are the two format arguments of the category news URL.
            serverConnectorDto.urlToConnect = string.Format(ApiConstants.URL_CATEGORY_NEWS, offset, category.id);

            // The controller calls back onStarted and onFinished on this page, which read the mode
            // fields set above.
            GetResponseController responseController = new GetResponseController(serverConnectorDto, this);
            responseController.connectWithServer();
        }

        /// <summary>
        /// Starts paging when the second-to-last row appears (or the only row, when there is one),
        /// so the next page loads before the end is reached.
        /// </summary>
        private void onItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            News appearedNews = e.Item as News;
            News lastRowAppeared = null;

            if (newsList.Count > 1)
            {
                lastRowAppeared = newsList[newsList.Count - 2];
            }
            else if (newsList.Count == 1)
            {
                lastRowAppeared = newsList[0];
            }

            // Compares against the loaded item by reference. No request is made while a page is
            // loading or a refresh is running.
            if (appearedNews == lastRowAppeared && footerLoading.IsRunning == false && newsListView.IsRefreshing == false)
            {
                if (NetworkConnectionHelper.isNetworkAvailable())
                {
                    // For example, with 25 items in total, offsets 10 and 20 are requested. After
                    // that, 20 + 10 < 25 fails and paging stops.
                    if ((offset + 10) < totalNews)
                    {
                        getPost(false, false);
                    }
                }
                else
                {
                    displayNoNet(true);
                }
            }
        }

        /// <summary>
        /// Shows the banner for two seconds, then sets that slot to null, which clears whatever
        /// occupies the header or footer at that moment. Being async void, callers don't wait for
        /// it.
        /// </summary>
        private async void displayNoNet(bool isFooter)
        {
            if (isFooter)
            {
                newsListView.Footer = noNetStack;

                await Task.Delay(2000);

                newsListView.Footer = null;
            }
            else
            {
                newsListView.Header = noNetStack;

                await Task.Delay(2000);

                newsListView.Header = null;
            }
        }

        /// <summary>
        /// Replaces the whole page content, list included, with a message.
        /// </summary>
        private void noNewsUi()
        {
            StackLayout noNewsStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    new Label {
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("#212121"),
                        Text = "No news in this category.",
                    }
                }
            };

            Content = noNewsStack;
        }

        private void noNetworkErrorUi()
        {
            Image noNetImage = new Image
            {
                Source = Device.OnPlatform<string>(
                        "images/no_internet.png",
                        "ic_no_internet.png",
                        null),
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            initErrorUi("No internet connection.", noNetImage);
		}

		private void serverErrorUi()
		{
            Image errImage = new Image
            {
                Source = Device.OnPlatform<string>(
                        "images/ic_server_error.png",
                        "ic_server_error.png",
                        null),
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            initErrorUi("Error loading data from server.", errImage);
        }

        /// <summary>
        /// Replaces Content with the image, message and a RELOAD button. The button rebuilds the
        /// list through initLoadingNews.
        /// </summary>
        private void initErrorUi(string errMessage, Image errImage)
        {
            reloadButton = new Button
            {
                Text = "RELOAD",
                BorderRadius = 0,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("1296ab"),
                HorizontalOptions = LayoutOptions.Center,
            };

            StackLayout reloadStack = new StackLayout
            {
                Padding = new Thickness(0, 100, 0, 0),
                Children = {
                    reloadButton,
                }
            };

            reloadButton.Clicked += onreloadButtonClicked;

            StackLayout errorStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    errImage,
                    new Label {
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("#212121"),
                        Text = errMessage,
                    },
                    reloadStack,
                }
            };
            
            Content = errorStack;
        }

        private async void onreloadButtonClicked(object sender, EventArgs e)
        {
            // Disabled during the bounce animation so extra taps don't start more loads.
            reloadButton.IsEnabled = false;

            await reloadButton.ScaleTo(1.2, 250, Easing.BounceOut);
            await reloadButton.RelScaleTo(0.2, 250, Easing.BounceIn);

            // Rebuilds the page. If the error screen comes back, it creates a new reloadButton,
            // and the next line enables that one.
            initLoadingNews();

            reloadButton.IsEnabled = true;
        }

        private void showFooterLoading()
        {
            footerLoading.IsRunning = true;
            footerLoading.IsVisible = true;
        }

        private void dismissFooterLoading()
        {
            footerLoading.IsRunning = false;
            footerLoading.IsVisible = false;
        }

        /// <summary>
        /// First load shows a progress dialog and next pages show the footer spinner. A refresh
        /// adds nothing, since the pull-to-refresh spinner is already running.
        /// </summary>
        public void onStarted()
        {
            if (firstLoad)
            {
                progressDialog = ProgressDialogHelper.showProgressDialog("Loading news...");
            }
            else if (!isRefreshed)
            {
                newsListView.Footer = footerLoading;
                showFooterLoading();
            }
        }

        public void onFinished(string response)
        {
            try
            {
                // A parse failure, or a missing data list on success, ends in the catch below.
                NewsResponse newsResponse = JsonConvert.DeserializeObject<NewsResponse>(response);

                if (newsResponse != null)
                {
                    if (newsResponse.status.Equals("success", StringComparison.OrdinalIgnoreCase))
                    {
                        List<News> list = newsResponse.data;
                        // count is the category total, which onItemAppearing compares against to
                        // stop paging.
                        totalNews = newsResponse.count;

                        if (list.Count > 0)
                        {
                            // First load and refresh drop old items by starting a new collection;
                            // next pages append to the current one.
                            if (isRefreshed || firstLoad)
                            {
                                newsList = new ObservableCollection<News>();
                            }

                            addToNewsList(list);

                            // Set again because the collection instance may have just been
                            // replaced.
                            newsListView.ItemsSource = newsList;
                        }
                        else
                        {
                            // An empty data list replaces the whole content with the no-news
                            // message.
                            noNewsUi();
                        }

                        if (isRefreshed)
                        {
                            ShowToastHelper.showToast("News refreshed successfully.");
                        }
                    }
                    else
                    {
                        // A failed status only shows an error screen on first load; refresh and
                        // paging fail without a message, and a failed page is asked for again.
                        if (firstLoad)
                        {
                            serverErrorUi();
                        }
                        else if (!isRefreshed)
                        {
                            offset = offset - 10;
                        }
                    }
                }
                else
                {
                    // A null deserialization result is handled like an exception: an error screen
                    // on first load, a toast otherwise, with the page offset rolled back for next
                    // pages.
                    if (firstLoad)
                    {
                        serverErrorUi();
                    }
                    else
                    {
                        if (isRefreshed)
                        {
                            ShowToastHelper.showToast("Error refreshing news.");
                        }
                        else
                        {
                            offset = offset - 10;
                            ShowToastHelper.showToast("Error loading news.");
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (firstLoad)
                {
                    serverErrorUi();
                }
                else
                {
                    if (isRefreshed)
                    {
                        ShowToastHelper.showToast("Error refreshing news.");
                    }
                    else
                    {
                        offset = offset - 10;
                        ShowToastHelper.showToast("Error loading news.");
                    }
                }
            }

			// Runs after every outcome, so this mode's spinner or dialog is cleared even when an
			// error screen has replaced Content.
			if (isRefreshed)
			{
				// refreshes data
				newsListView.IsRefreshing = false;
			}
			else if (firstLoad)
			{
				// init loading progress dialog
				ProgressDialogHelper.dismissProgressDialog(progressDialog);
			}
			else
			{
				// loads next 10 news
				newsListView.Footer = null;
                dismissFooterLoading();
            }
        }

        private void addToNewsList(List<News> latestNewsList)
        {
            foreach (News latestNews in latestNewsList)
            {
                string date = "";

                // A created value containing any letter is kept as it is; a value with no letters
                // is passed to DateConverter.
                if (Regex.IsMatch(latestNews.created, "[A-Za-z]"))
                {
                    date = latestNews.created;
                }
                else
                {
                    date = DateConverter.getConvertedDate(latestNews.created);
                }

                // Copies into a new News so the stored item carries the converted date and a
                // newsBrief made from the body by removeNewLine.
                News news = new News
                {
                    id = latestNews.id,
                    url = latestNews.url,
                    title = latestNews.title,
                    body = latestNews.body,
                    created = date,
                    image = latestNews.image,
                    coverimage = latestNews.coverimage,
                    thumbimage = latestNews.thumbimage,
                    newsBrief = ReplaceHtmlTagsHelper.removeNewLine(latestNews.body),
            };

                newsList.Add(news);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true stops the default back navigation. Instead, the same "Dashboard Tapped"
        /// message as the Home item is sent.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send<NewsListPage, string>(this, "Dashboard Tapped", "Dashboard");

            return true;
        }
    }
}
