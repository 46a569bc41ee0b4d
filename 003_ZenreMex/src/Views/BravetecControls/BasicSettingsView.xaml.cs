/*
 * Code-behind for a settings view. A tap relays focus to the region picker, and picker focus
 * changes send a ShowOkMessage on platforms other than Android. Paired minus and plus handlers
 * widen four range sliders one StepValue at a time.
 */
using System;
namespace ZenreMex.Views.BravetecControls
{
    public partial class BasicSettingsView : Xamarin.Forms.ContentView
    {
        public BasicSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards a tap on the region area to RegionPicker by giving it focus.
        /// </summary>
        private void RegionPickerTapped(object sender, EventArgs e)
        {
            RegionPicker.Focus();
        }

        /// <summary>
        /// Sends ShowOkMessage(false) tagged with this view's type when a picker gains focus, and
        /// Picker_Unfocused sends true, so the two handlers stay paired; Android skips both.
        /// </summary>
        private void Picker_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!App.IsAndroid)
                App.SendMessage(new Messages.ShowOkMessage(false), GetType());
        }

        private void Picker_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!App.IsAndroid)
                App.SendMessage(new Messages.ShowOkMessage(true), GetType());
        }

        /// <summary>
        /// Minus only moves LowerValue down, and only while it is above MinimumValue: lower 10,
        /// minimum 0, step 5 gives 5, and at 0 nothing changes.
        /// </summary>
        private void MinusButton_OnTapped(object sender, EventArgs e)
        {
            if (PriceSlider.LowerValue > PriceSlider.MinimumValue)
            {
                PriceSlider.LowerValue -= PriceSlider.StepValue;
            }
        }

        /// <summary>
        /// Plus mirrors minus on UpperValue, stopping once it reaches MaximumValue.
        /// </summary>
        private void PlusButton_OnTapped(object sender, EventArgs e)
        {
            if (PriceSlider.UpperValue < PriceSlider.MaximumValue)
            {
                PriceSlider.UpperValue += PriceSlider.StepValue;
            }
        }

        /// <summary>
        /// Same stepping rule, applied to MeterPriceSlider.
        /// </summary>
        private void MinusButtonMeterPrice_OnTapped(object sender, EventArgs e)
        {
            if (MeterPriceSlider.LowerValue > MeterPriceSlider.MinimumValue)
            {
                MeterPriceSlider.LowerValue -= MeterPriceSlider.StepValue;
            }
        }

        private void PlusButtonMeterPrice_OnTapped(object sender, EventArgs e)
        {
            if (MeterPriceSlider.UpperValue < MeterPriceSlider.MaximumValue)
            {
                MeterPriceSlider.UpperValue += MeterPriceSlider.StepValue;
            }
        }

        /// <summary>
        /// Same stepping rule, applied to SquareSlider.
        /// </summary>
        private void MinusButtonSquare_OnTapped(object sender, EventArgs e)
        {
            if (SquareSlider.LowerValue > SquareSlider.MinimumValue)
            {
                SquareSlider.LowerValue -= SquareSlider.StepValue;
            }
        }

        private void PlusButtonSquare_OnTapped(object sender, EventArgs e)
        {
            if (SquareSlider.UpperValue < SquareSlider.MaximumValue)
            {
                SquareSlider.UpperValue += SquareSlider.StepValue;
            }
        }

        /// <summary>
        /// Same stepping rule, applied to YearSlider.
        /// </summary>
        private void MinusButtonYear_OnTapped(object sender, EventArgs e)
        {
            if (YearSlider.LowerValue > YearSlider.MinimumValue)
            {
                YearSlider.LowerValue -= YearSlider.StepValue;
            }
        }

        private void PlusButtonYear_OnTapped(object sender, EventArgs e)
        {
            if (YearSlider.UpperValue < YearSlider.MaximumValue)
            {
                YearSlider.UpperValue += YearSlider.StepValue;
            }
        }
    }
}
