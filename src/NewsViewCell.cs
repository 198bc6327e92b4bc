/*
 * Builds a list cell showing a news item's title, creation date and brief, stacked top to bottom
 * inside padded layouts. Font sizes and the brief's line limit depend on whether the device is a
 * tablet. Each label is bound to a News property by name and is also set directly whenever the
 * binding context becomes a News object.
 */
using Xamarin.Forms;

namespace TorteTra
{
    public class NewsViewCell : ViewCell
    {
        private CustomTruncLabel titleLabel;
        private Label dateLabel;
        private HtmlLabel newsBrief;


        public NewsViewCell()
        {
            /******************************************
             *******Stacklayout no image news cell ***
             *******************************************/
            StackLayout mtitleStackLayout = new StackLayout
            {
                Padding = new Thickness(8, 8, 0, 8),
                Spacing = 0,
            };

            // These zeros are placeholders; both branches below overwrite all four values.
            int titleFontSize = 0;
            int newsBriefFontSize = 0;
            int dateLabelFontSize = 0;
            int maxTextLines = 0;
            // A tablet gets title 19, brief 17, date 12 and a three-line brief; any other idiom
            // gets 17, 14, 10 and a two-line brief.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                titleFontSize = 19;
                newsBriefFontSize = 17;
                dateLabelFontSize = 12;
                maxTextLines = 3;
            }
            else
            {
                titleFontSize = 17;
                newsBriefFontSize = 14;
                dateLabelFontSize = 10;
                maxTextLines = 2;

            }

            // The title is capped at two lines on every idiom; only the brief uses maxTextLines.
            titleLabel = new CustomTruncLabel
            {
                VerticalOptions = LayoutOptions.Start,
                FontSize = titleFontSize,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("1296AB"),
                MaxLines = 2,
                FontAttributes = FontAttributes.Bold
            };
            // Binding paths are plain strings, so "title", "created" and "newsBrief" must match
            // the News property names exactly, or the label stays empty with no error.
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
            // Child order sets the on-screen order: title, then date, then brief.
            StackLayout mDetailStackLayout = new StackLayout
            {
                Padding = new Thickness(0, 2, 4, 0),
                Spacing = 2,

                Children = { titleLabel, dateLabel, newsBrief }
            };
            // FillAndExpand lets the text column take the remaining height of the outer stack.
            mDetailStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            mtitleStackLayout.Children.Add(mDetailStackLayout);




			/***********************************
			*******Stacklayout news cell **********
			************************************/

            StackLayout titleStackLayout = new StackLayout
            {
                Padding = new Thickness(8, 2, 8, 2),
                Children =
                {
                    mtitleStackLayout
                }
            };





            // The cell's visible content is the outer padded stack, which wraps the inner padded
            // stack and the text column.
            View = new ContentView
            {
                Content = titleStackLayout
            };
        }

        protected override void OnBindingContextChanged()
        {

            var data = this.BindingContext as News;
            if (data == null)
            {
                // A binding context that is not News, including null, leaves the labels' text in
                // place but still reaches the child views and their bindings.
                base.OnBindingContextChanged();
                return;
            }
            // The three labels get the same properties their bindings target, before the base call
            // passes the new context on to the child views.
            titleLabel.Text = data.title;
            dateLabel.Text = data.created;
            newsBrief.Text = data.newsBrief;


            // This base call runs only for News contexts; other contexts reach the base call in
            // the early-return branch above.
            base.OnBindingContextChanged();
        }
    }
}
