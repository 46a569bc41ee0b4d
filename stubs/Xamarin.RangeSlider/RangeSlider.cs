// Stand-in for Xamarin.RangeSlider (not served by the registry): a range slider view whose lower
// and upper values snap to StepValue (counted from MinimumValue) and stay within MinimumValue and
// MaximumValue, the lower never above the upper. Until the range is set, it spans every value.
// Nothing is drawn.
using System;
using Xamarin.Forms;

namespace Xamarin.RangeSlider.Forms
{
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue),
            typeof(double), typeof(RangeSlider), 0d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue),
            typeof(double), typeof(RangeSlider), double.MaxValue, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue),
            typeof(double), typeof(RangeSlider), 0d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue),
            typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay,
            coerceValue: (bindable, value) => ((RangeSlider)bindable).Fit((double)value, true));

        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue),
            typeof(double), typeof(RangeSlider), double.MaxValue, BindingMode.TwoWay,
            coerceValue: (bindable, value) => ((RangeSlider)bindable).Fit((double)value, false));

        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        /// <summary>
        /// The values move in steps of this size; 0 lets them take any value.
        /// </summary>
        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Setting the values again makes them fit the new range.
            var slider = (RangeSlider)bindable;
            slider.LowerValue = slider.LowerValue;
            slider.UpperValue = slider.UpperValue;
        }

        private double Fit(double value, bool isLower)
        {
            if (StepValue > 0)
            {
                value = MinimumValue + Math.Round((value - MinimumValue) / StepValue) * StepValue;
            }

            value = Math.Min(Math.Max(value, MinimumValue), MaximumValue);
            return isLower ? Math.Min(value, UpperValue) : Math.Max(value, LowerValue);
        }
    }
}
