/*
 * Label subclass carrying a bindable MaxLines value (default 0, two-way binding by default); the
 * class itself never reads it, so any line limit depends on other code reading the property.
 */
using Xamarin.Forms;
namespace TorteTra
{
    public class CustomTruncLabel : Label
    {
        public static readonly BindableProperty SetMaxLinesProperty =
      BindableProperty.Create("MaxLines", typeof(int), typeof(CustomTruncLabel), 0,
                              BindingMode.TwoWay, null, null, null, null);

        public CustomTruncLabel()
        {
        }
        public int MaxLines
        {
            get { return (int)GetValue(SetMaxLinesProperty); }
            set
            {
                SetValue(SetMaxLinesProperty, value);
            }
        }
    }
}
