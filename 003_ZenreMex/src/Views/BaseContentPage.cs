/*
 * Base page that forwards Xamarin.Forms lifecycle events to an optional BaseViewModel. The
 * navigation parameter reaches the view model on the first OnAppearing and is then cleared. On
 * platforms other than iOS, OnNewViewOpenedOnStack and OnViewRestoredFromStack replay disappearing
 * and appearing when pages are pushed over or removed from above this one. The back button first
 * closes an open popup. After that it either consults the view model or goes straight to default
 * handling, which navigates back or asks for a second press within two seconds before exiting.
 */
namespace ZenreMex.Views
{
    using System;
    using System.Threading.Tasks;
    using Bravetec.Common.Core.Utils.Extensions;
    using ZenreMex.Utils;
    using ZenreMex.Utils.Extensions;
    using ZenreMex.ViewModel;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public class BaseContentPage : ContentPage, IDetachAwareView
    {
        /// <summary>
        /// The constructor always overwrites this initial value; its own default is false.
        /// </summary>
        private readonly bool _mBackButtonOverride = true;

        public object MNavigationInParams;

        private Color _barTextColor = Color.Black;
        private Color _barBackgroundColor = Color.White;
        /// <summary>
        /// Set by the first root-level back press and reset two seconds later by a background task.
        /// </summary>
        private bool backToExitPressedTwice;

        protected BaseViewModel MViewModel;

        public Color BarTextColor
        {
            get => _barTextColor;
            set
            {
                // Raises change notification only when the color actually changes.
                if (value != _barTextColor)
                {
                    _barTextColor = value;
                    OnPropertyChanged(nameof(BarTextColor));
                }
            }
        }

        public Color BarBackgroundColor
        {
            get => _barBackgroundColor;
            set
            {
                if (value != _barBackgroundColor)
                {
                    _barBackgroundColor = value;
                    OnPropertyChanged(nameof(BarBackgroundColor));
                }
            }
        }

        protected BaseContentPage(object lNavigationInParams = null, bool lBackButtonOverride = false)
        {
            _mBackButtonOverride = lBackButtonOverride;
            MNavigationInParams = lNavigationInParams;
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Skipped on iOS or when there is no view model.
        /// </summary>
        public virtual void OnNewViewOpenedOnStack()
        {
            if (MViewModel != null
                && Device.RuntimePlatform != Device.iOS)
            {
                OnDisappearing();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MViewModel?.OnAppearing(MNavigationInParams);
            // Cleared so that later appearances pass null instead of repeating the parameter.
            MNavigationInParams = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MViewModel?.OnDisappearing();
        }

        public void OnDetachedFromRoot()
        {
            foreach (var child in ((IPageController)this).InternalChildren)
            {
                child.OnDetachedFromParent();
            }

            // If Content is not a layout, only the page's internal children are notified.
            if (!(Content is Layout<View> content))
            {
                return;
            }

            foreach (var child in content.Children)
            {
                child.OnDetachedFromParent();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // An open popup consumes the press: the flag is cleared, the pop is started without
            // awaiting it, errors are ignored and true keeps the page.
            if (App.IsPopupPresenting)
            {
                try
                {
                    App.IsPopupPresenting = false;
                    PopupNavigation.Instance.PopAsync(true);
                }
                catch
                {
                    // ignored
                }

                return true;
            }

            if (!_mBackButtonOverride)
            {
                return HandleBackPressImpl();
            }

            // With the override on, a null view model or a false result from
            // HardwareButtons_BackPressed consumes the press with no action. Only a true result
            // runs the default handling.
            return MViewModel == null || !MViewModel.HardwareButtons_BackPressed() || HandleBackPressImpl();
        }

        private bool HandleBackPressImpl()
        {
            // With more than one page on the stack, the view model navigates back instead of the
            // page closing.
            if (Navigation.NavigationStack.Count > 1
                && MViewModel != null)
            {
                MViewModel.GoBack(false);
                return true;
            }

            if (backToExitPressedTwice)
            {
                // A second press inside the window lets the platform's default back handling run.
                return base.OnBackButtonPressed();
            }

            backToExitPressedTwice = true;
            App.ShowToast("ExitPrompt", null, true);

            // Fire-and-forget reset: a press at 0 s shows the prompt, a press at 1.5 s exits, and
            // a press at 3 s shows the prompt again.
            Task.Run(async () =>
                     {
                         await Task.Delay(TimeSpan.FromSeconds(2));
                         backToExitPressedTwice = false;
                     })
                .Forget();

            return true;
        }

        public virtual void OnViewRestoredFromStack()
        {
            if (MViewModel != null
                && Device.RuntimePlatform != Device.iOS)
            {
                OnAppearing();
            }
        }
    }
}
