/*
 * Builds a stack with a styled, translated prompt label above an editor bound to the page grid's
 * data.
 */
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;

namespace ZenreMex.Views
{
	public partial class AbusePage : BaseContentPage
	{
		private object LoadAgentDescriptionTemplate()
		{
			var layout = new StackLayout();

			var descriptionLabel = new LineSpacingLabel();
			descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "PromptLabelStyle");
			// The markup extension is called directly, with no service provider, to get the
			// translated string in code.
			descriptionLabel.Text = (string)new TranslateExtension { Text = "AbuseAgentDesc" }.ProvideValue(null);
			layout.Children.Add(descriptionLabel);

			var textEditor = new Editor();
			textEditor.SetDynamicResource(VisualElement.StyleProperty, "EditorStyle");
			// The source is the element named MainGrid, so the editor follows whatever Text its
			// current binding context exposes.
			textEditor.SetBinding(Editor.TextProperty, new Binding("BindingContext.Text", source: FindByName("MainGrid")));
			layout.Children.Add(textEditor);

			return layout;
		}
	}
}
