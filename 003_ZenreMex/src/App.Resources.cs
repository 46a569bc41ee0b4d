/*
 * Builds app-wide colors, styles and list item templates in code.
 */
using ZenreMex.Controls;
using ZenreMex.Utils.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenreMex
{
    public partial class App : Application
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            var accentColor = Color.FromRgb(88, 125, 204);
            var accentGreen = Color.FromRgb(75, 255, 109);

            resources.Add("inverter", new InvertBooleanConverter());
            resources.Add("FalseValue", false);
            resources.Add("TrueValue", true);
            resources.Add("AccentColor", accentColor);
            resources.Add("ContrastBackGround", Color.FromRgb(29, 50, 91));
            resources.Add("ContrastFill", Color.FromRgb(35, 74, 153));
            resources.Add("ContrastPrice", Color.FromRgb(185, 208, 255));
            resources.Add("ContrastPrivacy", Color.FromRgb(142, 179, 255));
            resources.Add("ContrastSmallText", Color.FromRgb(185, 208, 255));
            resources.Add("AccentGreen", accentGreen);

            var navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = accentColor });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.White });
            resources.Add(navigationPageStyle);

            var activeIndicatorStyle = new Style(typeof(Frame));
            activeIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            activeIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.65 });
            resources.Add("ActiveIndicator", activeIndicatorStyle);

            var activeIndicatorBlueStyle = new Style(typeof(Frame));
            activeIndicatorBlueStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = accentColor });
            activeIndicatorBlueStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.75 });
            resources.Add("ActiveIndicatorBlue", activeIndicatorBlueStyle);

            var activeIndicatorGreenStyle = new Style(typeof(Frame));
            activeIndicatorGreenStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = accentGreen });
            activeIndicatorGreenStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            resources.Add("ActiveIndicatorGreen", activeIndicatorGreenStyle);

            var inactiveIndicatorGreenStyle = new Style(typeof(Frame));
            inactiveIndicatorGreenStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromRgb(35, 74, 153) });
            inactiveIndicatorGreenStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            resources.Add("InactiveIndicatorGreen", inactiveIndicatorGreenStyle);

            var inactiveIndicatorStyle = new Style(typeof(Frame));
            inactiveIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.DimGray });
            inactiveIndicatorStyle.Setters.Add(new Setter { Property = Frame.OutlineColorProperty, Value = Color.DimGray });
            inactiveIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.65 });
            resources.Add("InactiveIndicator", inactiveIndicatorStyle);

            var inactiveIndicatorBlueStyle = new Style(typeof(Frame));
            inactiveIndicatorBlueStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.DimGray });
            inactiveIndicatorBlueStyle.Setters.Add(new Setter { Property = Frame.OutlineColorProperty, Value = Color.DimGray });
            inactiveIndicatorBlueStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.25 });
            resources.Add("InactiveIndicatorBlue", inactiveIndicatorBlueStyle);

            var shadowBottomStyle = new Style(typeof(Image));
            shadowBottomStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 8d });
            shadowBottomStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(-16d, 5d, -16d, 0d) });
            shadowBottomStyle.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFill });
            shadowBottomStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("shadow_bottom_settings.png") });
            resources.Add("ShadowBottomStyle", shadowBottomStyle);

            var settingSwitchLabelStyle = new Style(typeof(Label));
            var labelIosTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("IsAndroid"), Value = "False" };
            labelIosTrigger.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0d, 2d, 0d, 0d) });
            settingSwitchLabelStyle.Triggers.Add(labelIosTrigger);
            settingSwitchLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            settingSwitchLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingSwitchLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            settingSwitchLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new Binding("FontSizeExtraBig") });
            resources.Add("OptionsLabelStyle", settingSwitchLabelStyle);

            var radioButtonStyle = new Style(typeof(Plugin.InputKit.Shared.Controls.RadioButton));
            radioButtonStyle.Setters.Add(new Setter { Property = Plugin.InputKit.Shared.Controls.RadioButton.TextFontSizeProperty, Value = 19d });
            radioButtonStyle.Setters.Add(new Setter { Property = Plugin.InputKit.Shared.Controls.RadioButton.TextColorProperty, Value = Color.Black });
            radioButtonStyle.Setters.Add(new Setter { Property = VisualElement.ScaleXProperty, Value = 0.8 });
            radioButtonStyle.Setters.Add(new Setter { Property = VisualElement.ScaleYProperty, Value = 0.8 });
            radioButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            radioButtonStyle.Setters.Add(new Setter { Property = Plugin.InputKit.Shared.Controls.RadioButton.ColorProperty, Value = accentColor });
            resources.Add("RadioButtonStyle", radioButtonStyle);

            var settingSectionOptionStyle = new Style(typeof(LineSpacingLabel));
            var lineSpacingLabelIosTrigger = new DataTrigger(typeof(LineSpacingLabel)) { Binding = new Binding("IsAndroid"), Value = "False" };
            lineSpacingLabelIosTrigger.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0d, 2d, 0d, 0d) });
            settingSectionOptionStyle.Triggers.Add(lineSpacingLabelIosTrigger);
            settingSectionOptionStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            settingSectionOptionStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            settingSectionOptionStyle.Setters.Add(new Setter { Property = LineSpacingLabel.LineSpacingProperty, Value = 1.1 });
            settingSectionOptionStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            settingSectionOptionStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new Binding("FontSizeExtraBig") });
            resources.Add("OptionsLineSpacingLabelStyle", settingSectionOptionStyle);

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Helvetica" });
            labelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            labelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add(labelStyle);

            var settingHeaderLabelStyle = new Style(typeof(Label));
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "HelveticaBold" });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 10d });
            settingHeaderLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
            resources.Add("SettingsHeaderLabelStyle", settingHeaderLabelStyle);

            var settingsHeaderLineSpacingLabelStyle = new Style(typeof(LineSpacingLabel));
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "HelveticaBold" });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 10d });
            settingsHeaderLineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
            resources.Add("SettingsHeaderLineSpacingLabelStyle", settingsHeaderLineSpacingLabelStyle);

            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "Helvetica" });
            resources.Add(buttonStyle);

            var editorStyle = new Style(typeof(Editor));
            editorStyle.Setters.Add(new Setter { Property = Editor.FontFamilyProperty, Value = "Helvetica" });
            resources.Add(editorStyle);

            var lineSpacingLabelStyle = new Style(typeof(LineSpacingLabel));
            lineSpacingLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Helvetica" });
            lineSpacingLabelStyle.Setters.Add(new Setter { Property = LineSpacingLabel.LineSpacingProperty, Value = 1.3 });
            resources.Add(lineSpacingLabelStyle);

            Resources.Add(resources);

            var vkFlatListItem = new DataTemplate();
            ((IDataTemplate)vkFlatListItem).LoadTemplate = new VkFlatListItemTemplate { parentValues = new object[] { vkFlatListItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("VkFlatListItem", vkFlatListItem);

            var relatedFlatListItem = new DataTemplate();
            ((IDataTemplate)relatedFlatListItem).LoadTemplate = new RelatedFlatListItemTemplate { parentValues = new object[] { relatedFlatListItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("RelatedFlatListItem", relatedFlatListItem);

            var priceHistoryListItem = new DataTemplate();
            ((IDataTemplate)priceHistoryListItem).LoadTemplate = new PriceHistoryListItemTemplate { parentValues = new object[] { priceHistoryListItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("PriceHistoryListItem", priceHistoryListItem);

            var metroFilterItem = new DataTemplate();
            ((IDataTemplate)metroFilterItem).LoadTemplate = new MetroFilterItemTemplate { parentValues = new object[] { metroFilterItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("MetroFilterItem", metroFilterItem);

            var subDistrictFilterItem = new DataTemplate();
            ((IDataTemplate)subDistrictFilterItem).LoadTemplate = new SubDistrictFilterItemTemplate { parentValues = new object[] { subDistrictFilterItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("SubDistrictFilterItem", subDistrictFilterItem);

            var wallMaterialItem = new DataTemplate();
            ((IDataTemplate)wallMaterialItem).LoadTemplate = new WallMaterialItemTemplate { parentValues = new object[] { wallMaterialItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("WallMaterialItem", wallMaterialItem);

            var newsListItem = new DataTemplate();
            ((IDataTemplate)newsListItem).LoadTemplate = new NewsListItemTemplate { parentValues = new object[] { newsListItem, this }, root = this }.LoadDataTemplate;
            Resources.Add("NewsListItem", newsListItem);
        }
    }
}
