/*
 * Label subclass that only declares six bindable properties, all with two-way binding by default:
 * htmlText (default empty), MaxLines (default 0), and four bool flags for line spacing,
 * truncation, clickable text and ellipsizing. Nothing in the class reads them, so they take effect
 * only where other code reads them.
 */
using Xamarin.Forms;
namespace TorteTra
{
    public class HtmlLabel : Label
    {
        /// <summary>
        /// The registered names match the CLR property names below, which XAML and binding by name
        /// look up.
        /// </summary>
        public static readonly BindableProperty LineSpacingProperty =
        BindableProperty.Create("lineSpacing", typeof(bool), typeof(HtmlLabel), false,
				BindingMode.TwoWay, null, null, null, null);

        public static readonly BindableProperty HtmlTextProperty =
       BindableProperty.Create("htmlText", typeof(string), typeof(HtmlLabel), "",
							   BindingMode.TwoWay, null, null, null, null);
        public static readonly BindableProperty DoTruncateProperty =
    BindableProperty.Create("doTruncate", typeof(bool), typeof(HtmlLabel), true,
                            BindingMode.TwoWay, null, null, null, null);

        /// <summary>
        /// The field name differs from the registered name doTextClickable; the CLR property below
        /// uses the registered one.
        /// </summary>
        public static readonly BindableProperty TextClickableProperty =
      BindableProperty.Create("doTextClickable", typeof(bool), typeof(HtmlLabel), true,
                              BindingMode.TwoWay, null, null, null, null);

        public static readonly BindableProperty SetMaxLinesProperty =
      BindableProperty.Create("MaxLines", typeof(int), typeof(HtmlLabel), 0,
                              BindingMode.TwoWay, null, null, null, null);

        /// <summary>
        /// Defaults to true, like doTruncate and doTextClickable; lineSpacing alone defaults to
        /// false.
        /// </summary>
        public static readonly BindableProperty DoEllipsizeProperty =
        BindableProperty.Create("doEllipsize", typeof(bool), typeof(HtmlLabel), true,
                            BindingMode.TwoWay, null, null, null, null);

        public bool lineSpacing
        {
            get { return (bool)GetValue(LineSpacingProperty); }
            set { SetValue(LineSpacingProperty, value); }

        }
        public string htmlText
        {
            get { return (string)GetValue(HtmlTextProperty); }
            set { SetValue(HtmlTextProperty, value); }
        }
        public bool doTruncate
        {
            get { return (bool)GetValue(DoTruncateProperty); }
            set { SetValue(DoTruncateProperty, value); }


        }
        public bool doTextClickable
        {
            get { return (bool)GetValue(TextClickableProperty); }
            set { SetValue(TextClickableProperty, value); }


        }
        public int MaxLines
        {
            get { return (int)GetValue(SetMaxLinesProperty); }
            set { SetValue(SetMaxLinesProperty, value); }
        }
        public bool doEllipsize
        {
            get { return (bool)GetValue(DoEllipsizeProperty); }
            set { SetValue(DoEllipsizeProperty, value); }


        }

        public HtmlLabel()
        {
        }
    }
}
