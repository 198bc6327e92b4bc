/*
 * Runs the app's startup load as a chain of five HTTP requests: categories, banners, Facebook
 * media, Twitter media, then latest news. Each request starts only after the previous response
 * parses with a success status. The selectedApi field is the shared state: getData sets it before
 * each request, and onFinished switches on it to know which response arrived. onFinished then
 * keeps the data in a field, replaces the matching database table and asks for the next stage.
 * After the news stage the collected fields go to MasterDetailController, which becomes the main
 * page, while missing network or any failure swaps in an error screen whose reload button retries
 * the pending stage.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorteTra
{
    public partial class DataLoaderPage : ContentPage, IGetResponseListener
    {
        /// <summary>
        /// Log tag passed to AppLog.writeLog so messages from this page can be told apart.
        /// </summary>
        private static String TAG = "DataLoaderPage";

        //enum for data load from different api URL
        enum Api
        {
            /// <summary>
            /// Declaration order is not request order; onFinished chains them as Category, Banner,
            /// Facebook, Twitter, LatestNews.
            /// </summary>
            Category,
            Banner,
            LatestNews,
            Facebook,
            Twitter
        }

        //loadingIndicator down here so that we can call this globally
        private ActivityIndicator loadingIndicator;

        //For error UI
        private Button reloadButton;

        //data load from different api URL
        private Api selectedApi;
        
        /// <summary>
        /// Holds the category stage's result until the last stage hands it, with the banner, media
        /// and news fields below, to MasterDetailController.
        /// </summary>
        private List<Category> categoryList;

        private List<BannerImage> bannerList;

        private List<News> latestNewsList;

        /// <summary>
        /// Kept as the raw data string of the Facebook response; it is stored and passed on, not
        /// parsed here.
        /// </summary>
        private String facebookMedia;

        private String twitterMedia;

        private DatabaseHelper dbHelper;

        public DataLoaderPage()
        {
            BackgroundColor = Color.FromHex("E8E8E8");
            // Starting stage; initUi reads it to choose the first URL, so it must be set before
            // initUi runs.
            selectedApi = Api.Category;

            // The lists start empty rather than null, so each field has a value even before its
            // response fills it.
            categoryList = new List<Category>();
            bannerList = new List<BannerImage>();
            latestNewsList = new List<News>();
            dbHelper = new DatabaseHelper();
            // Called last because it sends the first request, which needs dbHelper and selectedApi
            // already set.
            initUi();
        }

        /// <summary>
        /// Builds the splash screen (logo over a spinner) and requests whatever stage selectedApi
        /// names. At construction that is Category; when called again from the reload button it is
        /// the stage that failed, because getData set selectedApi before sending, so a retry
        /// resumes the chain instead of starting over.
        /// </summary>
        private void initUi()
        {
            loadingIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.FromHex("1296ab"),
                IsVisible = true,
                IsRunning = true,
                IsEnabled = true,
                HeightRequest = 32

            };
            // Overrides the grey set in the constructor, so the splash shows on white.
            BackgroundColor = Color.White;
            CachedImage logo = new CachedImage();
            logo.HorizontalOptions = LayoutOptions.CenterAndExpand;
            logo.VerticalOptions = LayoutOptions.CenterAndExpand;
            logo.WidthRequest = 200;
            logo.HeightRequest = 200;
            logo.Aspect = Aspect.Fill;
            // The plain string converts implicitly to an image source naming a bundled image.
            logo.Source = "dalnotor_logo_aastha_main";

            StackLayout stackLayout = new StackLayout();
            stackLayout.Children.Add(logo);
            stackLayout.Children.Add(loadingIndicator);


            // Replacing Content also discards any error screen from an earlier failure, so a
            // reload gets the logo and spinner back.
            this.Content = stackLayout;

            // With no network the error screen appears and nothing is sent, so onStarted and
            // onFinished are not called.
            if (NetworkConnectionHelper.isNetworkAvailable())
            {
                var structure = new HttpServerConnectorDto();
                // Same URL mapping as in getData; a new stage needs an entry in both switches.
                switch (selectedApi)
                {
                    case Api.Category:
                        structure.urlToConnect = ApiConstants.URL_CATEGORY;
                        break;
                    case Api.Banner:
                        structure.urlToConnect = ApiConstants.URL_BANNER;
                        break;
                    case Api.Facebook:
                        structure.urlToConnect = ApiConstants.URL_FACEBOOK;
                        break;
                    case Api.Twitter:
                        structure.urlToConnect = ApiConstants.URL_TWITTER;
                        break;
                    case Api.LatestNews:
                        structure.urlToConnect = ApiConstants.URL_GET_LATEST_NEWS;
                        break;
                }

                // The page passes itself as the IGetResponseListener, so the result returns
                // through onStarted and onFinished.
                var httpServerConnector = new GetResponseController(structure, this);
                httpServerConnector.connectWithServer();
            }
            else
            {
                noNetworkErrorUi();
            }
        }
            

       /// <summary>
       /// Handler attached to each reload button that initErrorUi creates.
       /// </summary>
       private async void onreloadButtonClicked(object sender, EventArgs e)
        {
            // Disabled while the two 250 ms animations run, so a second tap cannot start a second
            // request.
            reloadButton.IsEnabled = false;
            await reloadButton.ScaleTo(1.2, 250, Easing.BounceOut);
            // RelScaleTo adds 0.2 to the current scale, so the button goes from 1.2 to 1.4 in this
            // half.
            await reloadButton.RelScaleTo(0.2, 250, Easing.BounceIn);
            // initUi replaces Content, so this button leaves the screen; if the retry fails again,
            // initErrorUi builds a new one.
            initUi();

            reloadButton.IsEnabled = true;
        }

        //OnAPI response function definition
        public void onStarted()
        {
            // Shows the spinner again for each stage's request; only the LatestNews branch hides
            // it.
            showLoading();
        }

        /// <summary>
        /// Receives the raw response text for the stage named by selectedApi. Each branch
        /// deserializes it with Json.NET and accepts it only when status reads "success" in any
        /// letter case. It then saves the data to the database and calls getData for the next
        /// stage. A null result, another status, or an exception while parsing or saving shows the
        /// server error screen and stops the chain.
        /// </summary>
        public void onFinished(String response)
        {
            try
            {
                switch (selectedApi)
                {
                    case Api.Category:
                        try
                        {
                            CategoryResponse categoryResponse = JsonConvert.DeserializeObject<CategoryResponse>(response);
                            if (categoryResponse != null)
                            {
                                // ToLower lets "SUCCESS" or "Success" match too; if status is
                                // absent, ToLower throws and the catch below shows the server
                                // error screen.
                                if (categoryResponse.status.ToLower().Equals("success"))
                                {
                                    categoryList = categoryResponse.data;
                                    // Saved before the next request, so a later stage's failure
                                    // leaves this stage's rows in the database.
                                    insertCategoryIntoDb(categoryList);
                                    // Sets selectedApi to Banner before sending, so the next
                                    // onFinished call takes the Banner branch.
                                    getData(Api.Banner);
                                }
                                else
                                {
                                    serverErrorUi();
                                }
                            }
                            else
                            {
                                serverErrorUi();
                            }
                        }
                        catch (Exception e)
                        {
                            // Parse and database errors both end here; reload repeats the Category
                            // request because selectedApi is still Category.
                            serverErrorUi();
                        }
                        break;
                    case Api.Banner:
                        try
                        {
                            BannerImageResponse bannerImageResponse = JsonConvert.DeserializeObject<BannerImageResponse>(response);
                            if (bannerImageResponse != null)
                            {
                                if (bannerImageResponse.status.ToLower().Equals("success"))
                                {
                                    bannerList = bannerImageResponse.data;
                                    insertBannerIntoDb(bannerList);
                                    getData(Api.Facebook);
                                }
                                else
                                {
                                    serverErrorUi();
                                }
                            }
                            else
                            {
                                serverErrorUi();
                            }
                        }
                        catch (Exception e)
                        {
                            serverErrorUi();
                        }
                        break;
                    case Api.Facebook:
                        try
                        {
                            SocialMediaResponse facebookResponse = JsonConvert.DeserializeObject<SocialMediaResponse>(response);
                            if (facebookResponse != null)
                            {
                                if (facebookResponse.status.ToLower().Equals("success"))
                                {
                                    // The SocialMediaResponse type serves both the Facebook and
                                    // Twitter stages; its data stays a string.
                                    facebookMedia = facebookResponse.data;
                                    insertFacebookMediaIntoDb(facebookMedia);
                                    // Facebook must come before Twitter: insertFacebookMediaIntoDb
                                    // clears the social media table and insertTwitterMediaIntoDb
                                    // only appends, so the reverse order would wipe the Twitter
                                    // row.
                                    getData(Api.Twitter);
                                }
                                else
                                {
                                    serverErrorUi();
                                }
                            }
                            else
                            {
                                serverErrorUi();
                            }
                        }
                        catch (Exception e)
                        {
                            serverErrorUi();
                        }
                        break;
                    case Api.Twitter:
                        try
                        {
                            SocialMediaResponse twitterResponse = JsonConvert.DeserializeObject<SocialMediaResponse>(response);
                            if (twitterResponse != null)
                            {
                                if (twitterResponse.status.ToLower().Equals("success"))
                                {
                                    twitterMedia = twitterResponse.data;
                                    insertTwitterMediaIntoDb(twitterMedia);
                                    getData(Api.LatestNews);
                                }
                                else
                                {
                                    serverErrorUi();
                                }
                            }
                            else
                            {
                                serverErrorUi();
                            }
                        }
                        catch (Exception e)
                        {
                            serverErrorUi();
                        }
                        break;

                    case Api.LatestNews:
                        try
                        {
                            NewsResponse newsResponse =
                                JsonConvert.DeserializeObject<NewsResponse>(response);
                            if (newsResponse != null)
                            {
                                // The spinner is hidden as soon as the last response parses,
                                // before the status check; on a failed status the error screen
                                // replaces the content anyway.
                                dismissLoading();
                                
                                if (newsResponse.status.ToLower().Equals("success"))
                                {
                                    latestNewsList = newsResponse.data;
                                    // The dashboard receives the in-memory lists kept in the
                                    // fields, not rows read back from the database.
                                    insertLatestNewsIntoDb(latestNewsList);
                                    //move to dashboard
                                    Application.Current.MainPage = new MasterDetailController(categoryList,
                                        bannerList, facebookMedia, twitterMedia, latestNewsList);
                                }
                                else
                                {
                                    serverErrorUi();
                                }
                            }
                            else
                            {
                                serverErrorUi();
                            }
                        }
                        catch (Exception e)
                        {
                            serverErrorUi();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Each stage's work has its own catch, so this outer catch only logs and leaves
                // the screen as it is.
                AppLog.writeLog(TAG, "API RESPONSE Exception::" + e.Message);
            }
        }

        /// <summary>
        /// Records the stage first, then sends its request; onFinished relies on selectedApi
        /// matching the request in flight. The parameter shares the field's name, so this. is what
        /// writes the field.
        /// </summary>
        private void getData(Api selectedApi)
        {
            this.selectedApi = selectedApi;
            if (NetworkConnectionHelper.isNetworkAvailable())
            {
                var structure = new HttpServerConnectorDto();
                switch (selectedApi)
                {
                    case Api.Category:
                        structure.urlToConnect = ApiConstants.URL_CATEGORY;
                        break;
                    case Api.Banner:
                        structure.urlToConnect = ApiConstants.URL_BANNER;
                        break;
                    case Api.Facebook:
                        structure.urlToConnect = ApiConstants.URL_FACEBOOK;
                        break;
                    case Api.Twitter:
                        structure.urlToConnect = ApiConstants.URL_TWITTER;
                        break;
                    case Api.LatestNews:
                        structure.urlToConnect = ApiConstants.URL_GET_LATEST_NEWS;
                        break;
                }
                var httpServerConnector = new GetResponseController(structure, this);
                httpServerConnector.connectWithServer();
            }
            else
            {
                noNetworkErrorUi();
            }
        }

        private void showLoading()
        {
            loadingIndicator.IsEnabled = true;
            loadingIndicator.IsVisible = true;
            loadingIndicator.IsRunning = true;
        }

        private void dismissLoading()
        {
            loadingIndicator.IsEnabled = false;
            loadingIndicator.IsVisible = false;
            loadingIndicator.IsRunning = false;
        }

        /// <summary>
        /// Error screen for a failed network check, reached from initUi or getData before any
        /// request goes out.
        /// </summary>
        private void noNetworkErrorUi()
        {
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // iOS loads from the images folder, Android uses a bare resource name and other
            // platforms get no image.
            Xamarin.Forms.Image noNetworkIcon =  new Xamarin.Forms.Image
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
            initErrorUi("No internet connection.", noNetworkIcon);
        }

        /// <summary>
        /// Error screen for a response that did not parse, lacked a success status, or failed while
        /// being saved.
        /// </summary>
        private void serverErrorUi()
        {
            Xamarin.Forms.Image serverErrorIcon =  new Xamarin.Forms.Image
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
            initErrorUi("Error loading data from server.", serverErrorIcon);
        }

        //initialize UI for error up here (this function will be called everytime if internet or server is not up &running to show user
        //reload button)
        private void initErrorUi(String errMessage, Xamarin.Forms.Image errImage)
        {
            // A new button and a new Clicked subscription are made for each error screen, so
            // handlers do not pile up on one button.
            reloadButton = new Button
            {
                Text = "RELOAD",
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = 0,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("1296ab")
            };

            // The 100 units of top padding push the button down, away from the message.
            StackLayout reloadButtonLayout = new StackLayout
            {
                Padding = new Thickness(0, 100, 0, 0),
                Children =
                {
                    reloadButton
                }
            };

            reloadButton.Clicked += onreloadButtonClicked;

            StackLayout stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    errImage,
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("#212121"),
                        Text = errMessage
                    },
                    reloadButtonLayout
                }
            };

            // Replaces the whole page content, removing the logo and spinner until initUi rebuilds
            // them.
            Content = stackLayout;
        }

        /// <summary>
        /// Replaces the category table with a flattened copy of the two-level tree. Example: top
        /// category 5 with children 7 and 8 gives three rows: 5 with hasChild true and parentId
        /// null, then 7 and 8 with hasChild false and parentId 5. A top category without children
        /// gives one row with hasChild false.
        /// </summary>
        private void insertCategoryIntoDb(List<Category> categoryList)
        {
            // Clearing first keeps rows from an earlier launch from sitting beside the new ones.
            if (!dbHelper.isCategoryTableEmpty())
            {
                dbHelper.truncateCategoryTable();
            }

            foreach (var topCategory in categoryList)
            {
                if (topCategory.child.Count <= 0)
                {
                    var category = new Category
                    {
                        id = topCategory.id,
                        slug = topCategory.slug,
                        term_id = topCategory.term_id,
                        nepalias_en = topCategory.nepalias_en,
                        hasChild = false,
                        parentId = null
                    };

                    dbHelper.insertIntoCategoryTable(category);
                }
                else
                {
                    var category = new Category
                    {
                        id = topCategory.id,
                        slug = topCategory.slug,
                        term_id = topCategory.term_id,
                        nepalias_en = topCategory.nepalias_en,
                        hasChild = true,
                        parentId = null
                    };

                    //store parent category into db
                    dbHelper.insertIntoCategoryTable(category);

                    // Only one level below the top is written; a child's own child list is not
                    // read, and each child row gets hasChild false.
                    foreach (Category child in topCategory.child)
                    {
                        var childCategory = new Category();
                        childCategory.id = child.id;
                        childCategory.slug = child.slug;
                        childCategory.term_id = child.term_id;
                        childCategory.nepalias_en = child.nepalias_en;
                        childCategory.hasChild = false;
                        // Links the row to its parent by the parent's id, not by its term_id.
                        childCategory.parentId = topCategory.id;

                        //category childs store into db
                        dbHelper.insertIntoCategoryTable(childCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the news table, then inserts every item in response order.
        /// </summary>
        private void insertLatestNewsIntoDb(List<News> latestNewsList)
        {
            if (!dbHelper.isNewsTableEmpty())
            {
                dbHelper.truncateNewsTable();
            }

            foreach (News news in latestNewsList)
            {
                dbHelper.insertIntoNewsTable(news);
            }
        }

        /// <summary>
        /// Appends without clearing, because the Facebook stage has just cleared the shared table;
        /// after both stages it holds the Facebook row and then the Twitter row.
        /// </summary>
        private void insertTwitterMediaIntoDb(String twitterMedia)
        {
            dbHelper.insertIntoSocialMediaTable(twitterMedia);
        }

        /// <summary>
        /// Clears the social media table, which the Twitter stage shares, before inserting.
        /// </summary>
        private void insertFacebookMediaIntoDb(String facebookMedia)
        {
            if (!dbHelper.isSocialMediaTableEmpty())
            {
                dbHelper.truncateSocialMediaTable();
            }
            dbHelper.insertIntoSocialMediaTable(facebookMedia);
        }

        /// <summary>
        /// Clears the banner table, then inserts every banner in response order.
        /// </summary>
        private void insertBannerIntoDb(List<BannerImage> bannerList)
        {
            if (!dbHelper.isBannerTableEmpty())
            {
                dbHelper.truncateBannerTable();
            }

            foreach (BannerImage bi in bannerList)
            {
                dbHelper.insertIntoBannerTable(bi);
            }
        }
    }
}
