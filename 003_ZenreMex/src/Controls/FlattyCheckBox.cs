/*
 * Combines a CheckBox and a Label into one horizontal control. Its bindable Text, IsChecked and
 * Color reach the inner views through bindings whose source is the control itself.
 */
using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A check box with its caption; IsChecked binds both ways.
    /// </summary>
    public class FlattyCheckBox : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FlattyCheckBox));

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(FlattyCheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(FlattyCheckBox), Color.Default);

        public FlattyCheckBox()
        {
            var box = new CheckBox();
            // A tap on the inner box flows back into IsChecked through this TwoWay binding, and
            // from there out through any outer binding.
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
            box.SetBinding(CheckBox.ColorProperty, new Binding(nameof(Color), source: this));
            // Centring keeps the caption level with the box.
            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, label } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
