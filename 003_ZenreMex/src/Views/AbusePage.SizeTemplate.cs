/*
 * Builds the size reason's panel as a DataTemplate: a translated prompt above a row that holds a
 * picker and a tappable arrow. The picker's items and selected index come from the view model on
 * MainGrid's BindingContext, and each arrow tap goes to the page's SizePickerTapped handler.
 */
using ZenreMex.Controls;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    public partial class AbusePage : BaseContentPage
    {
        /// <summary>
        /// The template builds new views on every use, and each arrow gets its own tap handler
        /// bound to this page.
        /// </summary>
        private DataTemplate CreateSizeTemplate()
        {
            return new DataTemplate(() =>
            {
                var promptLabel = new LineSpacingLabel();
                promptLabel.SetDynamicResource(StyleProperty, "PromptLabelStyle");
                promptLabel.Text = (string)new TranslateExtension { Text = "AbuseSizeDesc" }.ProvideValue(null);

                var sizePicker = new Picker
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };
                // Bindings go through MainGrid's BindingContext, not the template's own, so the
                // picker reads the page's view model wherever the template is placed.
                sizePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.SizeItems", source: MainGrid));
                // SelectedSize is bound as a position in SizeItems, not as an item. The picker
                // uses -1 for no selection, and its changes flow back to SelectedSize.
                sizePicker.SetBinding(Picker.SelectedIndexProperty, new Binding("BindingContext.SelectedSize", source: MainGrid));

                // The accent colour is read once, when the view is built, so later resource
                // changes don't reach the arrow, unlike the prompt's dynamic style. If the
                // resource has no such key, the lookup throws.
                var arrowLabel = new Label
                {
                    Text = "🔽",
                    FontSize = 20,
                    TextColor = (Color)Application.Current.Resources["AccentColor"],
                    VerticalTextAlignment = TextAlignment.Center
                };
                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tapGesture.Tapped += SizePickerTapped;
                arrowLabel.GestureRecognizers.Add(tapGesture);

                var pickerRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The picker goes first and expands to take the width the arrow leaves.
                pickerRow.Children.Add(sizePicker);
                pickerRow.Children.Add(arrowLabel);

                var container = new StackLayout();
                container.Children.Add(promptLabel);
                container.Children.Add(pickerRow);
                return container;
            });
        }
    }
}
