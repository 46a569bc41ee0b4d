/*
 * Supplies AbusePage data templates that produce either an empty layout or a styled prompt label
 * built from a wording key, creating a new view each time a template is applied.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Views
{
    public partial class AbusePage : BaseContentPage
    {
        private readonly DataTemplate EmptyOptionalTemplate = new DataTemplate(() => new StackLayout());

        private readonly DataTemplate NonActualOptionalTemplate = new DataTemplate(() => CreatePromptView("AbuseNonActualDesc"));

        private readonly DataTemplate RentOptionalTemplate = new DataTemplate(() => CreatePromptView("AbuseRentDesc"));

        private static View CreatePromptView(string wordingKey)
        {
            var label = new LineSpacingLabel();
            label.SetDynamicResource(VisualElement.StyleProperty, "PromptLabelStyle");
            // Text is fetched once as a plain string, so it stays fixed after the view is built.
            label.Text = (string)new TranslateExtension { Text = wordingKey }.ProvideValue(null);

            var layout = new StackLayout();
            layout.Children.Add(label);
            return layout;
        }
    }
}
