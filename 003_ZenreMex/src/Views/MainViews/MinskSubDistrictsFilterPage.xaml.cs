using Rg.Plugins.Popup.Pages;
using ZenreMex.ViewModel;

namespace ZenreMex.Views.MainViews
{
    /// <summary>
    /// Popup for choosing Minsk sub-districts: a search box, the list to tick, Reset and Save
    /// (the view model stores the choice and closes the popup).
    /// </summary>
    public partial class MinskSubDistrictsFilterPage : PopupPage
    {
        private readonly MinskSubDistrictsFilterViewModel _viewModel;

        public MinskSubDistrictsFilterPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new MinskSubDistrictsFilterViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.IsPopupPresenting = false;
        }
    }
}
