using ZenreMex.Utils;
using ZenreMex.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace ZenreMex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReviewPage : PopupPage
	{
		protected BaseViewModel MViewModel;

        /// <summary>
        /// Null when MViewModel holds some other BaseViewModel subclass; every handler then does
        /// nothing because of the ?. chain.
        /// </summary>
        ReviewPageViewModel ViewModelCasted => MViewModel as ReviewPageViewModel;

        /// <summary>
        /// The popup asks from this session on.
        /// </summary>
        private const int SessionsBeforeAsking = 3;

        /// <summary>
        /// Once a session, from the third session on, unless the user has answered (never, or a
        /// sent review) or the "later" date is still ahead, and no other popup is open.
        /// </summary>
        public static bool IsDue =>
            !App.IsReviewShowed
            && !App.IsPopupPresenting
            && !SettingsSaver.ReviewClicked
            && SettingsSaver.SessionsCount >= SessionsBeforeAsking
            && DateTime.UtcNow >= SettingsSaver.LaterReviewOn.ToUniversalTime();

        /// <summary>
        /// Shows the popup when it is due.
        /// </summary>
        public static async Task ShowIfDue()
        {
            if (!IsDue)
                return;

            App.IsReviewShowed = true;
            App.IsPopupPresenting = true;
            await PopupNavigation.Instance.PushAsync(new ReviewPage(new ReviewPageViewModel()));
        }

        public ReviewPage (ReviewPageViewModel viewModel)
		{
			InitializeComponent ();

            MViewModel = viewModel;
            BindingContext = viewModel;
		}

        void NoTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.NoCommand?.Execute(null);
        }

        void LaterTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.LaterCommand?.Execute(null);
        }

        void Button_YesOnClicked(object sender, EventArgs e)
        {
            // Yes keeps Header but swaps the question and icon for Stars and the WannaRate panel,
            // which both bind MarketCommand.
            DoYouLike.IsVisible = false;
            WolfPic.IsVisible = false;
            Stars.IsVisible = true;
            WannaRate.IsVisible = true;
        }

        void Button_NoOnClicked(object sender, EventArgs e)
        {
            // No hides Header too, so Stars and the intro text stay hidden while the WhatIsWrong
            // form shows.
            Header.IsVisible = false;
            DoYouLike.IsVisible = false;
            WhatIsWrong.IsVisible = true;
        }

        void Button_SendOnClicked(object sender, EventArgs e)
        {
            // ReviewText reaches the view model through the Editor binding, so the command runs
            // without a parameter.
            ViewModelCasted?.ReviewCommand?.Execute(null);
        }

    }
}
