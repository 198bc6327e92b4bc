/*
 * Builds a settings screen with one white row: a bold heading and hint text on the left, and a
 * switch on the right. The switch starts from SharedPrefsHelper.getNotificationSetting, and each
 * toggle writes the new value back through setNotificationSetting. On appearing and disappearing,
 * the page sends string messages through MessagingCenter for any subscriber to act on.
 */
using System;
using System.Linq;

using Xamarin.Forms;

namespace TorteTra
{
    public class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            int fontSize = 0;
            this.BackgroundColor = Color.FromHex("efefef");
            this.Title = "  Settings";
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // Windows Phone gets no title icon.
            NavigationPage.SetTitleIcon(this, Device.OnPlatform ("images/bar_logo.png", "ic_logo.png", null));


            // Heading size is 30 on tablets and 18 on other idioms.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontSize = 30;
            }
            else
            {
                fontSize = 18;
            }

            Label notifyLabel = new Label()
            {
                Text = "Notifications",
                TextColor = Color.FromHex("212121"),
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = fontSize,
            };

            int smallFontSize = 0;
            // Hint size is 18 on tablets and 14 on other idioms.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                smallFontSize = 18;
            }
            else
            {
                smallFontSize = 14;
            }

            Label notifyLabelSmall = new Label()
            {
                Text = "Turn on/off to receive notification",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = smallFontSize,
                TextColor = Color.FromHex("212121"),
            };

            StackLayout innerSL = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(10, 5, 10, 5),
                Children = { notifyLabel, notifyLabelSmall }
            };

            Switch notificationSwitch = new Switch()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };

            //Get previously set value for notification from shared preferences
            if (SharedPrefsHelper.getNotificationSetting())
            {
                // Both branches amount to copying the stored boolean into IsToggled.
                notificationSwitch.IsToggled = true;
            }
            else
            {
                notificationSwitch.IsToggled = false;
            }

            // EndAndExpand pushes the switch to the right edge of the horizontal row.
            StackLayout switchSL = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { notificationSwitch }
            };

            StackLayout notifySL = new StackLayout()
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 5, 10, 5),
                Children = { innerSL, switchSL }
            };


            // The row sits in a scroll view, so it scrolls instead of clipping if the content
            // outgrows the screen.
            ScrollView notifyScrollView = new ScrollView()
            {
                Content = new StackLayout()
                {
                    Padding = new Thickness(6),
                    Children = {
                        notifySL
                    }
                }
            };

            // The handler is attached only after IsToggled holds the stored value, so that initial
            // assignment does not fire Toggled and write the setting back.
            notificationSwitch.Toggled += onSwitchToggled;

            this.Content = notifyScrollView;
        }

        private void onSwitchToggled (Object sender, ToggledEventArgs e)
        {
            // e.Value is the switch's new state, so the stored setting follows every toggle.
            SharedPrefsHelper.setNotificationSetting(e.Value);
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
            // With Send<string>, the sender and the message name are the same string, so a
            // subscriber must use Subscribe<string> with "IsGestureEnabled_False" to receive it.
            MessagingCenter.Send<string>("IsGestureEnabled_False", "IsGestureEnabled_False");
        }

        protected override void OnDisappearing()
        {

            base.OnDisappearing();
            // Leaving the page sends the matching "IsGestureEnabled_True" message, paired with the
            // one sent on appearing.
            MessagingCenter.Send<string>("IsGestureEnabled_True", "IsGestureEnabled_True");
        }
    }
}
