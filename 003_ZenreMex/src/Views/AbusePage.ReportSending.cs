/*
 * Lets the user file an abuse report from a modal page and sends it to the server. The constructor
 * creates the view model and the ApiService, keeps the category list and hands the title to the
 * base page as its navigation parameter. OkCommandHandler checks the report text, packs the fields
 * into a string-keyed dictionary and posts it with the current user's security token. On success
 * the modal closes; otherwise an error popup is shown. LoadAbuseOtherTemplate builds the free-text
 * view, whose editor writes into the same Text that the handler checks.
 */
namespace ZenreMex.Views
{
    using System.Collections.Generic;
    using Bravetec.Common.Emuns;
    using Bravetec.Common.Models;
    using Bravetec.Common.Models.Contracts;
    using Bravetec.Common.Resources;
    using Bravetec.Common.Utils.Extensions;
    using ZenreMex.Controls;
    using ZenreMex.Services.Rest;
    using ZenreMex.Utils;
    using ZenreMex.Utils.Extensions;
    using ZenreMex.Utils.Managers;
    using ZenreMex.ViewModel;
    using Newtonsoft.Json;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbusePage : BaseContentPage
    {
        readonly ApiService webService;

        /// <summary>
        /// The base constructor runs implicitly with its defaults, so this page leaves back-button
        /// override off.
        /// </summary>
        public AbusePage(string lTitleParam, HtmlWebPagesModel lSource, ItemForViewModel lItemData, UserFormData lUser, List<AbuseModel> lCategoryList)
        {
            InitializeComponent();
            MViewModel = new BaseViewModel();
            webService = new ApiService();
            
            AbuseCategories = lCategoryList;

            // BaseContentPage.OnAppearing passes this to the view model once and then clears it.
            base.MNavigationInParams = lTitleParam;
        }

        private async void OkCommandHandler(object obj)
        {
            // The catch block shows whatever message is held when an exception is thrown, which is
            // this generic one unless a later step replaced it.
            var errorText = AppResources.ErrorWhileSending;
            try
            {
                // Empty or whitespace-only text stops here without sending a request.
                if (string.IsNullOrWhiteSpace(Text))
                {
                    errorText = AppResources.ContentCantBeEmpty;
                    InformationPopup.MakeText(Content, errorText, true);
                    return;
                }

                // Every value goes as a string keyed by the AbuseHistoryDto property name: scalar
                // values through ToString, and the category list as one JSON string.
                var model = new Dictionary<string, object>()
                {
                    {nameof(AbuseHistoryDto.Text), Text},
                    {nameof(AbuseHistoryDto.OriginText), OriginText},
                    {nameof(AbuseHistoryDto.UrlClientId), UrlClientId.ToString()},
                    {nameof(AbuseHistoryDto.Categories),  JsonConvert.SerializeObject(CurrentCategories) },
                    {nameof(AbuseHistoryDto.ItemDetailMode), ItemDetailMode.ToString()},
                    {nameof(AbuseHistoryDto.FormCommitModeItem), FormCommitModeItem.ToString()},
                    {nameof(AbuseHistoryDto.AbuseModeEnum), AbuseModeEnum.ToString()},
                };

                var lResult = await webService.AddAbuseHistoryAsync(App.CurrentApplicationUser.SecurityToken, FormId, model);

                if (lResult.IsSuccess)
                {
                    Toast.MakeText(this, AppResources.SuccessfulySent);
                    // The modal closes only after success, so a failed send leaves the page open
                    // for another try.
                    await Navigation.PopModalAsync();
                }
                else
                {
                    // Falls back to the generic message when the server returns none.
                    errorText = lResult.ErrorMessage ?? AppResources.ErrorWhileSending;
                    InformationPopup.MakeText(Content, errorText, true);
                }
            }
            catch (System.Exception exception)
            {
                // Exceptions are logged and the generic error is shown to the user.
                exception.Log();
                InformationPopup.MakeText(Content, errorText, true);
            }
        }

        private View LoadAbuseOtherTemplate()
        {
            var descriptionLabel = new LineSpacingLabel
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "AbuseOtherDesc" }).ProvideValue(null)
            };
            descriptionLabel.SetDynamicResource(StyleProperty, "PromptLabelStyle");

            var textEditor = new Editor();
            textEditor.SetDynamicResource(StyleProperty, "EditorStyle");
            // Editor.Text binds two-way by default, so typed text goes into the Text property of
            // MainGrid's binding context.
            textEditor.SetBinding(Editor.TextProperty, new Binding("BindingContext.Text", source: MainGrid));

            return new StackLayout
            {
                Children = { descriptionLabel, textEditor }
            };
        }
    }
}
