// Stand-in for the CarouselView.FormsPlugin package (not served here): CarouselViewControl with
// ItemsSource, Position (two-way) and ItemTemplate. It shows its current item the only way it can
// off-device: it writes a line naming it whenever Position or ItemsSource changes.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>The item at Position, or null when there is none.</summary>
        public object CurrentItem => ItemsSource?.Cast<object>().ElementAtOrDefault(Position);

        void ShowCurrent()
        {
            if (CurrentItem != null)
                Console.WriteLine("[carousel " + Position + "] " + CurrentItem);
        }
    }
}
