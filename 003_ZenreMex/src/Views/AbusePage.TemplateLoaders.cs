/*
 * Builds the views for the page's templated content: each nested template class has a
 * LoadDataTemplate method that returns a new StackLayout, either empty, holding a translated
 * prompt label, or holding that label plus an editor. The agent variant binds its editor to the
 * Text of the BindingContext of the element named MainGrid, which it finds by searching the name
 * scopes of its parentValues.
 */
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    public partial class AbusePage : BaseContentPage
    {
        public AbusePage()
        {
            InitializeComponent();
        }

        private sealed partial class AgentTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();

                var label = new LineSpacingLabel();
                label.SetDynamicResource(VisualElement.StyleProperty, "PromptLabelStyle");
                IMarkupExtension translate = new TranslateExtension { Text = "AbuseAgentDesc" };
                // The extension is called directly with no service provider; the as-string cast
                // leaves Text null if the lookup yields anything that is not a string.
                label.Text = translate.ProvideValue(null) as string;
                layout.Children.Add(label);

                var editor = new Editor();
                editor.SetDynamicResource(VisualElement.StyleProperty, "EditorStyle");
                // The path goes through the found element's BindingContext, so the editor works on
                // MainGrid's context rather than the editor's own.
                editor.SetBinding(Editor.TextProperty, new Binding("BindingContext.Text", source: FindMainGrid()));
                layout.Children.Add(editor);

                return layout;
            }

            /// <summary>
            /// Returns the first element named MainGrid in the name scope of any parent value, in
            /// array order; values that are not BindableObjects or have no scope are skipped, and
            /// null comes back when none match.
            /// </summary>
            private object FindMainGrid()
            {
                foreach (var value in parentValues)
                {
                    var scope = value is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
                    var found = scope?.FindByName("MainGrid");
                    if (found != null)
                        return found;
                }
                return null;
            }
        }

        private sealed class EmptyTemplate
        {
            internal object[] parentValues;
            internal AbusePage root;

            internal object LoadDataTemplate()
            {
                // Returns an empty layout so this case still yields a view.
                return new StackLayout();
            }
        }

        private sealed class NonActualTemplate
        {
            internal object[] parentValues;
            internal AbusePage root;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();

                var label = new LineSpacingLabel();
                label.SetDynamicResource(VisualElement.StyleProperty, "PromptLabelStyle");
                IMarkupExtension translate = new TranslateExtension { Text = "AbuseNonActualDesc" };
                label.Text = translate.ProvideValue(null) as string;
                layout.Children.Add(label);

                return layout;
            }
        }

        private sealed partial class OtherTemplate
        {
            internal object[] parentValues;
            internal AbusePage root;
        }
    }
}
