/*
 * Builds a side-drawer menu from a list of categories: a header with two images, then one tappable
 * row per named category, each followed by a hidden panel of its subcategory rows. Each row and
 * label it builds is also stored in shared lists, so a tap handler can reset all rows to white and
 * black before marking the tapped one grey and teal. Tapping a leaf row or a subcategory row
 * publishes the chosen Category through MessagingCenter. Tapping a row that has subcategories
 * opens or closes its panel and closes all the others. While the page is shown, it listens for a
 * NewsListPage message and rebuilds the whole menu when one arrives.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TorteTra
{
    public class NavigationDrawerPage : ContentPage
    {
        /// <summary>
        /// Top-level row layouts in build order; tap handlers walk this list to clear the highlight
        /// from every row.
        /// </summary>
        List<StackLayout> postStackLayoutList;
        /// <summary>
        /// Subcategory row layouts across all panels, so a tap in one panel also clears a highlight
        /// left in another panel.
        /// </summary>
        List<StackLayout> subPostStackLayoutList;
        /// <summary>
        /// One hidden panel for each named category, including leaf categories, whose panels stay
        /// empty; the accordion logic walks this list.
        /// </summary>
        List<StackLayout> childStackLayoutList;
        List<BoxView> postSelectorList;
        List<BoxView> subPostSelectorList;
        /// <summary>
        /// Label lists run parallel to the row lists and are used to reset text colours to black
        /// before one label is marked.
        /// </summary>
        List<Label> postLabelList;
        List<Label> subPostLabelList;
        List<Category> categoryList;

        /// <summary>
        /// The lists are created before initUi because initUi appends to them as it builds each
        /// row.
        /// </summary>
        public NavigationDrawerPage(List<Category> categoryList)
        {
            Title = "TorteTra";
            postStackLayoutList = new List<StackLayout>();
            postLabelList = new List<Label>();
            subPostStackLayoutList = new List<StackLayout>();
            subPostLabelList = new List<Label>();
            childStackLayoutList = new List<StackLayout>();
            postSelectorList = new List<BoxView>();
            subPostSelectorList = new List<BoxView>();
            this.categoryList = categoryList;
            initUi();
        }

        /// <summary>
        /// Appends to the tracking lists without clearing them and replaces Content, so a rebuild
        /// must clear the lists first, as the Dashboard handler does.
        /// </summary>
        void initUi()
        {
            var i = 0;
            var textSize = 0;
            var logoSize = 0;
            // Tablets get smaller text and logo sizes than phones: 18 and 60 against 24 and 80.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                textSize = 18;
                logoSize = 60;
            }
            else
            {
                textSize = 24;
                logoSize = 80;
            }

            var categoryStack = new StackLayout
            {
                Padding = new Thickness(0, 8, 0, 10),
                Spacing = 0
            };

            // The logo's width-to-height ratio comes from its 1000 by 407 pixel size, with both
            // values converted by pxToDp.
            int janaClear1Height = GetHeightWidthHelper.pxToDp(407);
            double janaClear1Ratio = (double)GetHeightWidthHelper.pxToDp(1000) / janaClear1Height;

            // The width is logoSize times the ratio rounded up. For a ratio of 2.46 on a phone,
            // Ceiling gives 3, so the box is 240 by 80, and AspectFit keeps the image's
            // proportions inside it.
            var janaClear1logo = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = logoSize * Math.Ceiling(janaClear1Ratio),
                HeightRequest = logoSize,
                Source = Device.OnPlatform("images/logo.png", "logo.png", null),
                Aspect = Aspect.AspectFit
            };

            var janaClear2logo = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = Device.OnPlatform("images/jana.png", "jana.png", null),
                Aspect = Aspect.AspectFill
            };

            // The header is a 24-unit black strip above a white block that holds both images.
            var headerStack = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Children = {
                    new StackLayout{
                        Padding = new Thickness(0),
                        HeightRequest = 24, BackgroundColor = Color.Black
                    },
                    new StackLayout{
                        Padding = new Thickness(0, 16, 0, 0),
                        BackgroundColor = Color.White,
                        Children = {
                            janaClear1logo,
                            janaClear2logo
                        }
                    }
                }
            };

            // i counts every entry, skipped ones included, so categoryList[i] below is always the
            // same item as newsType.
            foreach (Category newsType in categoryList)
            {
                // Entries with a null English name get no row and no panel.
                if (newsType.nepalias_en != null)
                {

                    Label postLabel = new Label
                    {
                        Text = categoryList[i].nepalias_en,
                        TextColor = Color.Black,
                        FontSize = textSize
                    };

                    var postSelector = new BoxView
                    {
                        Color = Color.FromHex("FC624E"),
                        HorizontalOptions = LayoutOptions.End,
                        WidthRequest = 10,
                        IsVisible = false
                    };

                    // This layout is both the tap target and the part that turns grey when
                    // highlighted; an arrow is added when the category has children.
                    StackLayout postStack = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = new Thickness(40, 8, 16, 8),
                        Children = {
                            postLabel
                        }
                    };
                    StackLayout propertyStack = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            postStack
                        },
                        Padding = new Thickness(0),
                        Spacing = 0
                    };
                    // child is read without a null check, so each named category needs a non-null
                    // list. An empty list makes the row a leaf.
                    if (newsType.child.Count > 0)
                    {
                        var childArrow = new Image
                        {
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            Source = Device.OnPlatform("images/ic_expand_arrow.png", "ic_expand_arrow.png", null),
                            Aspect = Aspect.AspectFit
                        };
                        postStack.Children.Add(childArrow);
                    }
                    // The row is added here and its panel after the subcategory loop, so each
                    // panel sits directly under its own row.
                    categoryStack.Children.Add(propertyStack);
                    postStackLayoutList.Add(postStack);
                    postLabelList.Add(postLabel);
                    // Starts hidden. It is built even for leaf categories so that
                    // childStackLayoutList lines up with postStackLayoutList.
                    var childLayout = new StackLayout
                    {
                        Padding = new Thickness(0),
                        IsVisible = false
                    };
                    TapGestureRecognizer postGesture = new TapGestureRecognizer();
                    List<Category> subCategoryList = newsType.child;
                    if (subCategoryList.Count > 0)
                    {
                        foreach (Category subcategory in subCategoryList)
                        {
                            TapGestureRecognizer subPostGesture = new TapGestureRecognizer();
                            BoxView subPostSelector = new BoxView
                            {
                                Color = Color.FromHex("FC624E"),
                                HorizontalOptions = LayoutOptions.End,
                                WidthRequest = 10,
                                IsVisible = false
                            };

                            // The leading dash sets subcategory text apart from the top-level
                            // names, and the left padding of 50 instead of 40 indents it.
                            var subpostLabel = new Label
                            {
                                Text = "- " + subcategory.nepalias_en,
                                TextColor = Color.Black,
                                FontSize = textSize
                            };

                            var subpostStack = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(50, 8, 0, 8),
                                Children = {
                                    subpostLabel
                                    }
                            };

                            var propertyStackLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = {
                                    subpostStack
                                }
                                ,
                                Padding = new Thickness(0),
                                Spacing = 0
                            };
                            subPostLabelList.Add(subpostLabel);
                            subPostStackLayoutList.Add(subpostStack);
                            childLayout.Children.Add(propertyStackLayout);
                            subPostGesture.Tapped += (sender, e) =>
                            {
                                // Walks every subcategory row and makes it white. When it reaches
                                // the tapped row, it paints that row grey, makes all top-level
                                // rows white with black labels, and then marks only the tapped
                                // label teal.
                                foreach (StackLayout subPost in subPostStackLayoutList)
                                {
                                    subPost.BackgroundColor = Color.FromHex("ffffff");
                                    if (subpostStack.Equals(subPost))
                                    {
                                        subpostStack.BackgroundColor = Color.FromHex("e8e8e8");
                                        foreach (StackLayout post in postStackLayoutList)
                                        {
                                            post.BackgroundColor = Color.FromHex("ffffff");
                                            foreach (Label label in postLabelList)
                                            {
                                                label.TextColor = Color.Black;
                                            }
                                        }

                                        foreach (Label label in subPostLabelList)
                                        {
                                            label.TextColor = Color.Black;
                                            if (label.Equals(subpostLabel))
                                            {
                                                subpostLabel.TextColor = Color.FromHex("1296ab");
                                            }
                                        }
                                    }
                                }
                                // Sent on every subcategory tap, outside the highlight loop, with
                                // the subcategory captured for this row.
                                MessagingCenter.Send<NavigationDrawerPage, Category>(this, "subNewsType Tapped", subcategory);
                            };
                            subpostStack.GestureRecognizers.Add(subPostGesture);
                        }
                    }
                    childStackLayoutList.Add(childLayout);
                    categoryStack.Children.Add(childLayout);
                    // The closure captures this iteration's newsType, postStack, postLabel and
                    // childLayout, so each row acts on its own views.
                    postGesture.Tapped += (sender, e) =>
                    {
                        // A leaf tap mirrors the subcategory case. The tapped row turns grey with
                        // a teal label, and all subcategory rows and labels are reset.
                        if (newsType.child.Count == 0)
                        {
                            foreach (StackLayout post in postStackLayoutList)
                            {
                                post.BackgroundColor = Color.FromHex("ffffff");
                                if (postStack.Equals(post))
                                {
                                    postStack.BackgroundColor = Color.FromHex("e8e8e8");
                                    foreach (StackLayout subPost in subPostStackLayoutList)
                                    {
                                        subPost.BackgroundColor = Color.White;
                                        foreach (Label label in subPostLabelList)
                                        {
                                            label.TextColor = Color.Black;
                                        }
                                    }

                                    foreach (Label label in postLabelList)
                                    {
                                        label.TextColor = Color.Black;
                                        if (label.Equals(postLabel))
                                        {
                                            postLabel.TextColor = Color.FromHex("1296AB");
                                        }
                                    }
                                }
                            }


                        }
                        // Leaves publish their category. Parents toggle only their own panel and
                        // hide the rest. For rows A, B and C where B has children, tapping B shows
                        // B's panel and hides A's and C's; tapping B again hides it. A parent tap
                        // leaves the current highlight unchanged.
                        if (newsType.child.Count == 0)
                        {
                            MessagingCenter.Send<NavigationDrawerPage, Category>(this, "newsType Tapped", newsType);
                        }
                        else
                        {
                            foreach (StackLayout postLayout in childStackLayoutList)
                            {
                                if (childLayout.Equals(postLayout))
                                {
                                    childLayout.IsVisible = !childLayout.IsVisible;
                                }
                                else
                                {
                                    postLayout.IsVisible = false;
                                }
                            }

                        }

                    };
                    postStack.GestureRecognizers.Add(postGesture);
                }

                i += 1;
            }

            // The header sits outside the ScrollView, so only the category list scrolls while the
            // logos stay fixed.
            StackLayout innerStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Children = {
                    headerStack,
                    new ScrollView
                    {
                        Content = categoryStack
                    }
                }
            };

            // Replaces the whole view tree, so after a rebuild the old rows, highlights and open
            // panels are gone.
            Content = innerStack;

        }
        /// <summary>
        /// Subscribes each time the page appears. The handler reacts to that message from any
        /// NewsListPage and ignores the string argument.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<NewsListPage, string>(this, "Dashboard Tapped", (arg1, arg2) =>
            {
                // Rebuilds the whole drawer, which drops any highlight or open panel. The tracking
                // lists are cleared first, so they hold only the views on screen.
                postStackLayoutList.Clear();
                postLabelList.Clear();
                subPostStackLayoutList.Clear();
                subPostLabelList.Clear();
                childStackLayoutList.Clear();
                initUi();
            });
        }

        /// <summary>
        /// Removing the subscription here means rebuilds happen only while the drawer is on screen,
        /// and the next OnAppearing subscribes again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<NewsListPage, string>(this, "Dashboard Tapped");
        }
    }
}
