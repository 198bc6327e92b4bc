// Stand-in for CarouselView.FormsPlugin (not served here): a view that holds its items and template
// and shows the item at Position; a change of Position raises PositionSelected, as a swipe or a set
// does on the phone.
using System;
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape
    {
        Circle,
        Square
    }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : View
    {
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((CarouselViewControl)bindable).PositionSelected?.Invoke(bindable, new PositionSelectedEventArgs { NewValue = (int)newValue }));

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public bool ShowArrows { get; set; }

        public bool ShowIndicators { get; set; }

        public Color CurrentPageIndicatorTintColor { get; set; }

        public Color IndicatorsTintColor { get; set; }

        public IndicatorsShape IndicatorsShape { get; set; }

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;
    }
}
