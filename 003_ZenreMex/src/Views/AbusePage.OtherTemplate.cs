/*
 * Builds a data template that shows a translated prompt above a text editor, with the editor tied
 * to text held by the page's main grid context.
 */
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    public partial class AbusePage : BaseContentPage
    {
        private DataTemplate CreateAbuseOtherTemplate()
        {
            // The factory runs each time the template is used, so every use gets its own label and
            // editor.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var promptLabel = new LineSpacingLabel();
                promptLabel.SetDynamicResource(StyleProperty, "PromptLabelStyle");
                var translate = new TranslateExtension { Text = "AbuseOtherDesc" };
                promptLabel.Text = (string)translate.ProvideValue(null);
                layout.Children.Add(promptLabel);

                var descriptionEditor = new Editor();
                descriptionEditor.SetDynamicResource(StyleProperty, "EditorStyle");
                // With MainGrid as the source, the editor edits the Text of the grid's binding
                // context, not the template item's data.
                descriptionEditor.SetBinding(Editor.TextProperty, new Binding("BindingContext.Text", source: MainGrid));
                layout.Children.Add(descriptionEditor);

                return layout;
            });
        }
    }
}
