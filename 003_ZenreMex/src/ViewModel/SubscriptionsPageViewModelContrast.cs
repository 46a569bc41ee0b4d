/*
 * Variant of the subscription screen with a longer, text-only feature list and its own images. All
 * price loading and buying come from SubscriptionsPageViewModel. It redeclares _featureTransfer,
 * Features and InitFeatures, which hide the base members rather than override them. The base
 * constructor runs first and fills the base Features, and then this constructor fills the new one.
 */
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Utils.Extensions;
using System.Collections.ObjectModel;

namespace ZenreMex.ViewModel
{
    public sealed class SubscriptionsPageViewModelContrast : SubscriptionsPageViewModel
    {
        private readonly int _featureTransfer;
        public ObservableCollection<PremiumFeatureItem> Features { get; set; } = new ObservableCollection<PremiumFeatureItem>();

        public SubscriptionsPageViewModelContrast(PurchaseHelper purchaseHelper, PremiumFeature feature) : base(purchaseHelper, feature)
        {
            _featureTransfer = (int)feature;

            InitFeatures();
        }

        /// <summary>
        /// Adds five items, or six when App.Region is 5. Feature 5 changes only the first item's
        /// text and image.
        /// </summary>
        private void InitFeatures()
        {
            if (_featureTransfer == 5)
                Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast7"), Image = "feature_premium.png" });
            else
                Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast1"), Image = "feature_wolf.png" });

            Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast2"), Image = "feature_pushes.png" });

            if (App.Region == (Bravetec.Common.Core.Entities.Region)5)
                Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast3"), Image = "feature_metro.png" });

            Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast4"), Image = "feature_map_search.png" });
            Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast5"), Image = "feature_street_search.png" });
            Features.Add(new PremiumFeatureItem { Text = TranslateExtension.ProvideValue("SubFeatureContrast6"), Image = "feature_noads.png" });
        }
    }
}
