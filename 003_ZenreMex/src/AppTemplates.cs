/*
 * Supplies the app-wide list item templates. AppTemplates loads its XAML resource dictionary, and
 * each AppTemplateLoader subclass returns one DataTemplate: from a new AppTemplates dictionary,
 * from a template property on the App root, or built in code. LoadDataTemplate creates content
 * from whatever template the subclass returns, so root must be set before any loader that reads it
 * is used.
 */
using Xamarin.Forms;

namespace ZenreMex
{
    /// <summary>
    /// The templates written in AppTemplates.xaml (the VK post card).
    /// </summary>
    public partial class AppTemplates : ResourceDictionary
    {
        public AppTemplates()
        {
            // Fills the dictionary from the XAML; without it, the lookup by key in
            // VkFlatListItemTemplate finds nothing.
            InitializeComponent();
        }
    }

    /// <summary>
    /// A loader of one of the app-wide templates that App.InitializeComponent registers.
    /// </summary>
    internal abstract class AppTemplateLoader
    {
        internal object[] parentValues;
        internal App root;

        protected abstract DataTemplate Template { get; }

        /// <summary>
        /// Template is read again on every call, so each call builds a new AppTemplates dictionary
        /// or a new code-built DataTemplate.
        /// </summary>
        internal object LoadDataTemplate() => Template.CreateContent();
    }

    internal sealed class VkFlatListItemTemplate : AppTemplateLoader
    {
        protected override DataTemplate Template => (DataTemplate)new AppTemplates()["AdvertDataTemplate"];
    }

    internal sealed class RelatedFlatListItemTemplate : AppTemplateLoader
    {
        protected override DataTemplate Template => root.ListingItemTemplate;
    }

    internal sealed class NewsListItemTemplate : AppTemplateLoader
    {
        protected override DataTemplate Template => root.DefaultDataTemplatePosts;
    }

    internal sealed class MetroFilterItemTemplate : AppTemplateLoader
    {
        protected override DataTemplate Template => root.DefaultDataTemplateSystems;
    }

    internal sealed class SubDistrictFilterItemTemplate : AppTemplateLoader
    {
        /// <summary>
        /// Metro and sub-district filter items share one root template.
        /// </summary>
        protected override DataTemplate Template => root.DefaultDataTemplateSystems;
    }

    internal sealed class WallMaterialItemTemplate : AppTemplateLoader
    {
        protected override DataTemplate Template => root.DefaultDataTemplateCategories;
    }

    internal sealed class PriceHistoryListItemTemplate : AppTemplateLoader
    {
        /// <summary>
        /// Row layout: StartAndExpand lets the date take the spare width, pushing symbol and price
        /// to the right. The nameof bindings follow any rename of PriceRecord's properties.
        /// </summary>
        protected override DataTemplate Template => new DataTemplate(() =>
        {
            var date = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            date.SetBinding(Label.TextProperty, nameof(Entities.Base.PriceRecord.ChangedOn));
            var symbol = new Label();
            symbol.SetBinding(Label.TextProperty, nameof(Entities.Base.PriceRecord.Symbol));
            symbol.SetBinding(Label.TextColorProperty, nameof(Entities.Base.PriceRecord.Color));
            var price = new Label { TextColor = Color.Black };
            price.SetBinding(Label.TextProperty, nameof(Entities.Base.PriceRecord.PriceFormatted));
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { date, symbol, price } };
        });
    }
}
