/*
 * Hosts the main app shell after loading: a category drawer as Master beside a navigation page as
 * Detail, which starts on the dashboard. Other pages steer it through MessagingCenter: dashboard
 * and category taps replace Detail and close the drawer, and the gesture messages turn drawer
 * swiping on or off. Tap subscriptions exist only while the page is shown, and
 * onLatestNewsRefreshed keeps the news list current so a rebuilt dashboard uses the newest data.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TorteTra
{
    public class MasterDetailController : MasterDetailPage, OnRefreshListener
    {
        private static String TAG = "MasterDetailController";
        private List<News> latestNewsList;
        private Action<NewsListPage, String> onDashboardTapped;
        private Action<NavigationDrawerPage, Category> onNewsTypeTapped;

        public MasterDetailController(List<Category> categoryList, List<BannerImage> bannerList, String facebookMedia
            ,String twitterMedia, List<News> latestNews)
        {
            // Kept in a field rather than captured as the parameter, so the dashboard handler
            // below uses any list later passed to onLatestNewsRefreshed.
            latestNewsList = latestNews;
            // Other platforms keep the default icon.
            switch (Device.RuntimePlatform) {
            case Device.Android:
                Icon = "ic_launcher.png";
                break;
            case Device.iOS:
                Icon = "images/icon.png";
                break;
            }
            // Records in the application property dictionary that startup loading has finished.
            Application.Current.Properties["loadingComplete"] = true;
            var navigationDrawerPage = new NavigationDrawerPage(categoryList);
            // Split shows the drawer side by side with Detail instead of sliding it over.
            MasterBehavior = MasterBehavior.Split;
            Master = navigationDrawerPage;

           // Passing this lets the dashboard report refreshed news back through
           // onLatestNewsRefreshed.
           Detail = new NavigationPage(new DashboardPage(bannerList, latestNewsList, facebookMedia, twitterMedia, this))
                   {
                       BarBackgroundColor = Color.FromHex("1296AB"),
                       BarTextColor = Color.White
                   };
            

            // The tap handlers are subscribed in OnAppearing and removed in OnDisappearing.
            onDashboardTapped = (sender, text) =>
            {
                // Builds a fresh dashboard on each tap and reads latestNewsList at that moment, so
                // refreshed news appears.
                Detail = new NavigationPage(new DashboardPage(bannerList, latestNewsList, facebookMedia, twitterMedia, this))
                {
                    BarBackgroundColor = Color.FromHex("1296AB"),
                    BarTextColor = Color.White
                };
                // Closes the drawer once Detail has switched.
                IsPresented = false;
            };
            onNewsTypeTapped = (sender, category) =>
            {
                // Both top-level and sub-category taps reach this handler with the chosen
                // Category.
                Detail = new NavigationPage(new NewsListPage(category))
                {
                    BarBackgroundColor = Color.FromHex("1296AB"),
                    BarTextColor = Color.White
                };
                IsPresented = false;
            };

            // Subscribed here as well, so the gesture toggles work before the page first appears.
            MessagingCenter.Subscribe<String>(this, "IsGestureEnabled_False", arg =>
            {
                IsGestureEnabled = false;
            });
            MessagingCenter.Subscribe<String>(this, "IsGestureEnabled_True", arg =>
            {
                IsGestureEnabled = true;
            });

            AppLog.writeLog(TAG, "end constructor");
        }

        //OnLatestNewsRefreshed
        public void onLatestNewsRefreshed(List<News> latestNews)
        {
            // Only replaces the stored list; the dashboard on screen is not rebuilt, but the next
            // Dashboard Tapped message uses the new list.
            latestNewsList = latestNews;
        }

        protected override void OnAppearing()
        {
            AppLog.writeLog(TAG, "onAppearing");
            base.OnAppearing();
            // The gesture subscriptions repeat the constructor's. The tap subscriptions are made
            // here only, so they come back whenever the page appears again.
            MessagingCenter.Subscribe(this, "Dashboard Tapped", onDashboardTapped);
            MessagingCenter.Subscribe(this, "newsType Tapped", onNewsTypeTapped);
            MessagingCenter.Subscribe(this, "subNewsType Tapped", onNewsTypeTapped);
            MessagingCenter.Subscribe<String>(this, "IsGestureEnabled_False", arg =>
            {
                IsGestureEnabled = false;
            });
            MessagingCenter.Subscribe<String>(this, "IsGestureEnabled_True", arg =>
            {
                IsGestureEnabled = true;
            });
        }

        protected override void OnDisappearing()
        {
            AppLog.writeLog(TAG, "onDisappearing");
            base.OnDisappearing();
            // The type arguments must match each subscription's, since MessagingCenter finds a
            // subscription by message name together with sender and argument types.
            MessagingCenter.Unsubscribe<NewsListPage, String>(this, "Dashboard Tapped");
            MessagingCenter.Unsubscribe<NavigationDrawerPage, Category>(this, "newsType Tapped");
            MessagingCenter.Unsubscribe<NavigationDrawerPage, Category>(this, "subNewsType Tapped");
            MessagingCenter.Unsubscribe<String>(this, "IsGestureEnabled_True");
            MessagingCenter.Unsubscribe<String>(this, "IsGestureEnabled_False");
        }
    }
}
