// Stand-in for Plugin.InputKit (not served by the registry): a radio button, a group that keeps
// one button checked and its index in SelectedIndex (both ways), and an entry that keeps its text
// and raises TextChanged. Setting RadioButton.IsChecked plays a user's tap. Nothing is drawn.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton));

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(RadioButton));

        /// <summary>
        /// Each change of IsChecked raises Checked, whether it comes from the group, a binding or a
        /// test. No tap reaches it because nothing is drawn.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked),
            typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).Checked?.Invoke(bindable, EventArgs.Empty));

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton), Color.Default);

        /// <summary>
        /// Text, Color, TextColor and TextFontSize are only stored in this stub; the real control
        /// draws its circle and label from them.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Raised when IsChecked changes.
        /// </summary>
        public event EventHandler Checked;
    }

    public class RadioButtonGroupView : StackLayout
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex),
            typeof(int), typeof(RadioButtonGroupView), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadioButtonGroupView)bindable).CheckSelected());

        /// <summary>
        /// Index of the checked button among the group's radio buttons; -1 when none.
        /// </summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// A button added after SelectedIndex was set is checked or unchecked at once to match that
        /// index.
        /// </summary>
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is RadioButton button)
            {
                button.Checked += OnButtonChecked;
                CheckSelected();
            }
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child is RadioButton button)
            {
                button.Checked -= OnButtonChecked;
            }
        }

        /// <summary>
        /// A button that is unchecked clears SelectedIndex only when it was the selected one, so
        /// unchecking some other button leaves the selection alone.
        /// </summary>
        private void OnButtonChecked(object sender, EventArgs e)
        {
            var buttons = Children.OfType<RadioButton>().ToList();
            if (((RadioButton)sender).IsChecked)
            {
                SelectedIndex = buttons.IndexOf((RadioButton)sender);
            }
            else if (buttons.IndexOf((RadioButton)sender) == SelectedIndex)
            {
                SelectedIndex = -1;
            }
        }

        private void CheckSelected()
        {
            var buttons = Children.OfType<RadioButton>().ToList();
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].IsChecked = i == SelectedIndex;
            }
        }
    }

    public class AdvancedEntry : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(AdvancedEntry), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((AdvancedEntry)bindable).TextChanged?.Invoke(bindable,
                new TextChangedEventArgs((string)oldValue, (string)newValue)));

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(AdvancedEntry));

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(AdvancedEntry), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(AdvancedEntry), Color.Default);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AdvancedEntry), Color.Default);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(AdvancedEntry), 14d);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(AdvancedEntry), 0d);

        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(AdvancedEntry), int.MaxValue);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// The most characters the user can type.
        /// </summary>
        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }
}
