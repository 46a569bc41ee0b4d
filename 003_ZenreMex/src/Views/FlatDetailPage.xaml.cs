/*
 * Code-behind for a listing detail page that forwards taps and clicks from its XAML to the view
 * model. The constructor builds the photo template, sets the view model as the binding context and
 * adapts the toolbar for non-Android platforms. It also subscribes to like-change messages so
 * that, on Android, the favorites toolbar text can follow them. Image-load events show or hide an
 * error image and reveal a cross over the ad once the ad image loads. Handlers use ?. and do
 * nothing when the view model is not a FlatDetailViewModel, except UrlTapped, AddNoteTapped and
 * HideTapped, which require one.
 */
using FFImageLoading.Forms;
using ZenreMex.Entities;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlatDetailPage : BaseContentPage
    {
        /// <summary>
        /// The `as` cast returns null when MViewModel is some other BaseViewModel subclass, which
        /// is why most handlers below use ?. on it.
        /// </summary>
        private FlatDetailViewModel ViewModelCasted => MViewModel as FlatDetailViewModel;

        public FlatDetailPage(BaseViewModel viewModel) : base()
        {
            InitializeComponent();
            PhotosView.ItemTemplate = CreatePhotoTemplate();

            BindingContext = MViewModel = viewModel;

            if (!App.IsAndroid)
            {
                // The index check stops a second Cancel item from being added.
                // FavoritesToolbarItem is removed only inside this branch, so non-Android pages
                // lose it only when Cancel is newly added.
                if (ToolbarItems.IndexOf(x => x.Text == CancelName) == -1)
                {
                    ToolbarItems.Add(new ToolbarItem(CancelName, "", () => { App.LogEvent("card_3dot_cancel"); },
                        ToolbarItemOrder.Secondary, 0));

                    ToolbarItems.Remove(FavoritesToolbarItem);
                }
            }

            // Unsubscribing first for this same page and message name means a repeated
            // subscription cannot leave two handlers registered.
            MessagingCenter.Unsubscribe<Messages.ChangeLikeMessage>(this, nameof(Messages.ChangeLikeMessage));
            MessagingCenter.Subscribe<Messages.ChangeLikeMessage>(this, nameof(Messages.ChangeLikeMessage), message =>
                {
                    App.BeginOperation(GetType(), message.GetType());
                    // Only Android updates the text, since the other platforms removed this item.
                    // For example, NewValue true sets the "FavoriteRemove" text.
                    if (App.IsAndroid)
                        App.BeginInvokeOnMainThread(() => FavoritesToolbarItem.Text = message.NewValue
                            ? TranslateExtension.ProvideValue("FavoriteRemove")
                            : TranslateExtension.ProvideValue("FavoriteAdd"), GetType(), false);
                });
        }

        public void UrlTapped(object sender, EventArgs e)
        {
            ViewModelCasted.UrlTapped();
        }

        public async void AddNoteTapped(object sender, EventArgs e)
        {
            ViewModelCasted.AddNoteTapped();
            // NoteLabel gets focus 500 ms after the view model's AddNoteTapped, not right away.
            await Task.Delay(500);
            NoteLabel.Focus();
        }

        public void HideTapped(object sender, EventArgs e)
        {
            ViewModelCasted.Hide(false);
        }

        void CachedImage_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            // The visibility check skips posting a main-thread update when the error image is
            // already hidden.
            if(ErrorImage.IsVisible)
                App.BeginInvokeOnMainThread(()=> ErrorImage.IsVisible = false, GetType(), false);
        }

        public void CachedImage_OnError(object sender, CachedImageEvents.ErrorEventArgs e)
        {
            if(!ErrorImage.IsVisible)
                App.BeginInvokeOnMainThread(()=> ErrorImage.IsVisible = true, GetType(), false);
        }

        private void ButtonDeleteNote_OnClicked(object sender, EventArgs e)
        {
            ViewModelCasted?.DeleteNoteCommand?.Execute(null);
        }

        private void ButtonSaveNote_OnClicked(object sender, EventArgs e)
        {
            ViewModelCasted?.SaveNoteCommand?.Execute(null);
        }

        private void AbuseTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.ShowAbuseViewCommand?.Execute(false);
        }

        private void FlattyAd_OnTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.OpenAdUrlCommand?.Execute(null);
        }

        private void Cross_OnTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.GoToPremiumCommand?.Execute(PremiumFeature.NoAds);
        }

        private void AdImage_OnSuccess(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            // Nothing on this page hides the cross again once the ad image has loaded.
            App.BeginInvokeOnMainThread(()=> CrossImage.IsVisible = true, GetType(), false);
        }

        private void Share_OnTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.ShareCommand?.Execute(false);
        }

        private void TranslateTapped(object sender, EventArgs e)
        {
            ViewModelCasted?.TranslateCommand?.Execute(null);
        }
    }
}
