/*
 * Builds, in code, the visual tree for a price-entry data template: a prompt, a currency choice
 * row, an amount row and a currency-mismatch check box, stacked vertically. LoadDataTemplate first
 * finds the element named MainGrid among parentValues and uses it as the explicit source of every
 * binding, so each bound value is read from MainGrid's BindingContext rather than from the
 * template's own context. Display strings come from TranslateExtension. The converter for the
 * amount row's visibility is looked up first in the resources of parentValues elements and then in
 * the application's resources. Both lookups read parentValues, so it has to be assigned before
 * LoadDataTemplate runs.
 */
namespace ZenreMex.Views {
    public partial class AbusePage : ZenreMex.Views.BaseContentPage {
        private sealed partial class PriceTemplateLoader {
            /// <summary>
            /// Searched in order by both lookups: only Element entries are used for names and only
            /// VisualElement entries for resources. When this is null, name lookups return null and
            /// resource lookups go straight to the application.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                // Resolved once and shared by every binding below; because each path starts with
                // BindingContext, the bindings follow MainGrid's BindingContext and pick up a new
                // one if it is replaced later.
                object mainGrid = FindReference("MainGrid");

                var content = new global::Xamarin.Forms.StackLayout();

                var descriptionLabel = new ZenreMex.Controls.LineSpacingLabel();
                descriptionLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "PromptLabelStyle");
                descriptionLabel.Text = Translate("AbusePriceDesc");
                content.Children.Add(descriptionLabel);

                // The negative top margin of 10 pulls this row up toward the description label
                // above it.
                var currencyLayout = new global::Xamarin.Forms.StackLayout {
                    Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
                    Spacing = 15d,
                    Margin = new global::Xamarin.Forms.Thickness(0d, -10d, 0d, 0d)
                };

                var chooseCurrencyLabel = new global::Xamarin.Forms.Label {
                    VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
                    TextColor = global::Xamarin.Forms.Color.Black,
                    Text = Translate("ChooseCurrency"),
                    FontSize = 17d
                };
                currencyLayout.Children.Add(chooseCurrencyLabel);

                var usdCheckBox = new ZenreMex.Controls.BravetecCheckBox();
                usdCheckBox.SetValue(ZenreMex.Controls.BravetecCheckBox.TextProperty, "$");
                // The two check boxes bind IsChecked to separate flags, IsUsd and IsByn; which one
                // is set is decided by MainGrid's BindingContext, not by this code.
                usdCheckBox.SetBinding(ZenreMex.Controls.BravetecCheckBox.IsCheckedProperty, new global::Xamarin.Forms.Binding("BindingContext.IsUsd", source: mainGrid));
                currencyLayout.Children.Add(usdCheckBox);

                var localCurrencyCheckBox = new ZenreMex.Controls.BravetecCheckBox();
                localCurrencyCheckBox.SetBinding(ZenreMex.Controls.BravetecCheckBox.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.LocalCurrency", source: mainGrid));
                localCurrencyCheckBox.SetBinding(ZenreMex.Controls.BravetecCheckBox.IsCheckedProperty, new global::Xamarin.Forms.Binding("BindingContext.IsByn", source: mainGrid));
                currencyLayout.Children.Add(localCurrencyCheckBox);

                content.Children.Add(currencyLayout);

                var amountGrid = new global::Xamarin.Forms.Grid {
                    ColumnSpacing = 10d
                };
                // Visibility comes from IsCurrencyMismatch passed through the converter stored
                // under the key inverter, and the same flag drives the check box added at the end.
                // If no such resource exists, the cast yields null and the binding runs without a
                // converter.
                amountGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding(
                    "BindingContext.IsCurrencyMismatch",
                    converter: (global::Xamarin.Forms.IValueConverter)FindResource("inverter"),
                    source: mainGrid));
                amountGrid.Margin = new global::Xamarin.Forms.Thickness(0d, -10d, 0d, 0d);
                // The hint and currency label take their natural width, and the editor in the star
                // column takes all remaining width.
                amountGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
                amountGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
                amountGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });

                var priceHintLabel = new global::Xamarin.Forms.Label {
                    VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
                    TextColor = global::Xamarin.Forms.Color.Black,
                    MaxLines = 2,
                    Text = Translate("PriceAbuseHint"),
                    FontSize = 15d
                };
                global::Xamarin.Forms.Grid.SetColumn(priceHintLabel, 0);
                amountGrid.Children.Add(priceHintLabel);

                var selectedCurrencyLabel = new global::Xamarin.Forms.Label {
                    VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
                    TextColor = global::Xamarin.Forms.Color.Black,
                    MaxLines = 1
                };
                global::Xamarin.Forms.Grid.SetColumn(selectedCurrencyLabel, 1);
                selectedCurrencyLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.SelectedCurrency", source: mainGrid));
                selectedCurrencyLabel.FontSize = 15d;
                amountGrid.Children.Add(selectedCurrencyLabel);

                var amountEditor = new global::Xamarin.Forms.Editor();
                global::Xamarin.Forms.Grid.SetColumn(amountEditor, 2);
                amountEditor.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "EditorStyle");
                // Input is capped at six characters, for example 123456, and reaches
                // BindingContext.Text as a string.
                amountEditor.MaxLength = 6;
                amountEditor.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
                amountEditor.Keyboard = global::Xamarin.Forms.Keyboard.Numeric;
                amountEditor.SetBinding(global::Xamarin.Forms.Editor.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.Text", source: mainGrid));
                amountGrid.Children.Add(amountEditor);

                content.Children.Add(amountGrid);

                var currencyMismatchCheckBox = new ZenreMex.Controls.BravetecCheckBox();
                currencyMismatchCheckBox.SetBinding(ZenreMex.Controls.BravetecCheckBox.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.CurrencyMismatchText", source: mainGrid));
                currencyMismatchCheckBox.SetBinding(ZenreMex.Controls.BravetecCheckBox.IsCheckedProperty, new global::Xamarin.Forms.Binding("BindingContext.IsCurrencyMismatch", source: mainGrid));
                content.Children.Add(currencyMismatchCheckBox);

                // Only this root StackLayout is returned; every other control is reachable through
                // its Children.
                return content;
            }

            /// <summary>
            /// Creates a new TranslateExtension on each call and asks it for a value with a null
            /// service provider. The result is whatever that extension returns for the key, and the
            /// cast throws if that is not a string.
            /// </summary>
            private static string Translate(string key) {
                var extension = new ZenreMex.Utils.Extensions.TranslateExtension { Text = key };
                return (string)extension.ProvideValue(null);
            }

            /// <summary>
            /// Walks parentValues in order and returns the first non-null FindByName match, so an
            /// earlier entry wins when several name scopes hold the same name. Non-Element entries
            /// are skipped, and null is returned when nothing matches.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues == null)
                    return null;
                foreach (object parent in parentValues) {
                    if (parent is global::Xamarin.Forms.Element element) {
                        object found = global::Xamarin.Forms.NameScopeExtensions.FindByName<object>(element, name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// Consults only each element's own Resources, not those of its ancestors, and returns
            /// the first entry found in parentValues order.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is global::Xamarin.Forms.VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                // Stays null when there is no current application, it has no resources or the key
                // is absent, so callers get null rather than an exception.
                object applicationValue = null;
                if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources != null)
                    global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out applicationValue);
                return applicationValue;
            }
        }
    }
}
