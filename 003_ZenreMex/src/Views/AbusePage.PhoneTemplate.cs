/*
 * Builds a data template for a phone-number prompt: a styled, localized instruction label above a
 * numeric editor that edits the page grid's context text.
 */
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;

namespace ZenreMex.Views
{
    public partial class AbusePage : BaseContentPage
    {
        private DataTemplate CreatePhoneNumberTemplate()
        {
            // The factory runs each time the template is used, so every use gets its own label,
            // editor and binding.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();
                var label = new LineSpacingLabel();
                label.SetDynamicResource(StyleProperty, "PromptLabelStyle");
                label.Text = (string)new TranslateExtension { Text = "TypeCorrectNumber" }.ProvideValue(null);
                layout.Children.Add(label);
                // The numeric keyboard and the 20-character limit only shape input and do not
                // validate it.
                var editor = new Editor
                {
                    MaxLength = 20,
                    Keyboard = Keyboard.Numeric
                };
                editor.SetDynamicResource(StyleProperty, "EditorStyle");
                // The binding points at MainGrid rather than the item's own context, so the editor
                // reads and writes MainGrid.BindingContext.Text.
                editor.SetBinding(Editor.TextProperty, new Binding("BindingContext.Text", source: MainGrid));
                layout.Children.Add(editor);
                return layout;
            });
        }
    }
}
