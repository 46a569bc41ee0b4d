/*
 * Keeps the favorites toolbar label in step with like-change messages and builds the gallery item
 * template whose photos FFImageLoading loads, caches and retries.
 */
namespace ZenreMex.Views {
    using System;
    using System.CodeDom.Compiler;
    using System.Web;
    using FFImageLoading.Forms;
    using ZenreMex.Controls;
    using ZenreMex.Messages;
    using ZenreMex.Utils;
    using ZenreMex.Utils.Extensions;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class FlatDetailPage : BaseContentPage {

        /// <summary>
        /// Resolved once at type initialization, so the string stays fixed afterwards.
        /// </summary>
        private static readonly string CancelName = TranslateExtension.ProvideValue("Cancel");

        private void OnLikeChanged(ChangeLikeMessage message) {
            App.BeginOperation(GetType(), message.GetType(), ".ctor");
            if (App.IsAndroid) {
                // A true NewValue means the flat is now a favorite, so the label offers removal;
                // UI properties are set on the main thread.
                App.BeginInvokeOnMainThread(() => FavoritesToolbarItem.Text = message.NewValue ? TranslateExtension.ProvideValue("FavoriteRemove") : TranslateExtension.ProvideValue("FavoriteAdd"), GetType(), false, ".ctor");
            }
        }

        private DataTemplate CreatePhotoTemplate() {
            return new DataTemplate(() => {
                var image = new CachedImage();
                image.Aspect = Aspect.AspectFill;
                // Bound through MainGrid because each item's own context is the photo item, not
                // the page.
                image.SetBinding(CachedImage.DownsampleHeightProperty, new Binding("BindingContext.PhotoHeight", source: MainGrid));
                image.CacheDuration = TimeSpan.FromDays(3);
                image.Success += CachedImage_Success;
                image.Error += CachedImage_OnError;
                image.RetryCount = 5;
                // Five retries 3000 ms apart can delay Error by about 15 seconds.
                image.RetryDelay = 3000;
                image.SetBinding(CachedImage.SourceProperty, "Photo");
                return new ContentView { Content = image };
            });
        }
    }
}
