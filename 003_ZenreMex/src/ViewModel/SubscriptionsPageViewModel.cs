/*
 * Builds the full subscription screen. The constructor picks the week plan as the default and
 * fills Features with four localized items. OnAppearing runs its loading once per instance, and
 * only while the user is not premium. It fetches store prices and a currency rate, derives the
 * per-week, discount and Byn strings from them, and announces them with one property-change call.
 * When the store returns no prices, an unreleased build shows fixed sample prices and a released
 * build closes the popup; both show a billing toast.
 */
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System;
using Xamarin.Forms.Internals;

namespace ZenreMex.ViewModel
{
    public class SubscriptionsPageViewModel : SubscriptionsPageViewModelBase
    {
        /// <summary>
        /// Numeric value of the PremiumFeature passed in. It chooses the first feature item and,
        /// after prices load, the StartFeature index.
        /// </summary>
        private readonly int _featureTransfer;
        private int _startFeature;

        /// <summary>
        /// Set only inside OnAppearing, to the feature value itself except that 5 maps to 0. For
        /// example, feature 2 gives 2 and feature 5 gives 0. It stays 0 when the user is already
        /// premium.
        /// </summary>
        public int StartFeature
        {
            get => _startFeature;
            set => SetProperty(ref _startFeature, value);
        }

        /// <summary>
        /// Reads the stored expiry on each get and shows it in local time, with two spaces between
        /// the date and the time.
        /// </summary>
        public string ExpireDate
        {
            get
            {
                var time = SettingsSaver.SubscriptionExpireDate;
                time = time.ToLocalTime();

                return time.ToString("dd.MM.yyyy  HH:mm");
            }
        }

        /// <summary>
        /// True only while the stored expiry is still in the future; both sides are converted to
        /// local time before the comparison.
        /// </summary>
        public bool ShowExpireDate => SettingsSaver.SubscriptionExpireDate.ToLocalTime() > DateTime.Now.ToLocalTime();

        public ObservableCollection<PremiumFeatureItem> Features { get; set; } = new ObservableCollection<PremiumFeatureItem>();

        public SubscriptionsPageViewModel(PurchaseHelper purchaseHelper, PremiumFeature feature) : base(purchaseHelper)
        {
            // Plans is not overridden in this class, so "flatty_week" sits at index 0. Buy later
            // reads Plans[SelectedPlan].
            SelectedPlan = Plans.IndexOf("flatty_week");
            _featureTransfer = (int)feature;

            InitFeatures();
        }

        /// <summary>
        /// Always adds exactly four items. Feature 5 swaps the first item's texts and App.Region 5
        /// swaps the fourth's; the image stays the same within each pair.
        /// </summary>
        private void InitFeatures()
        {
            if (_featureTransfer == 5)
                Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature6Header"), Text = TranslateExtension.ProvideValue("SubFeature6Text"), Image = "callfirst.png" });
            else
                Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature1Header"), Text = TranslateExtension.ProvideValue("SubFeature1Text"), Image = "callfirst.png" });

            Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature2Header"), Text = TranslateExtension.ProvideValue("SubFeature2Text"), Image = "pushes.png" });
            Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature3Header"), Text = TranslateExtension.ProvideValue("SubFeature3Text"), Image = "noads.png" });
            if (App.Region == (Bravetec.Common.Core.Entities.Region)5)
                Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature4Header"), Text = TranslateExtension.ProvideValue("SubFeature4Text"), Image = "add_settings.png" });
            else
                Features.Add(new PremiumFeatureItem { Header = TranslateExtension.ProvideValue("SubFeature5Header"), Text = TranslateExtension.ProvideValue("SubFeature5Text"), Image = "add_settings.png" });
        }

        /// <summary>
        /// Async void, so callers can't await it. ProgressVisibility stays true across the awaits
        /// and is cleared at the end, even when loading is skipped because the user is premium or
        /// the page has already loaded.
        /// </summary>
        internal override async void OnAppearing(object lNavigationInParams)
        {
            ProgressVisibility = true;

            if (!IsPremium && !_isInited)
            {
                // The rate is fetched before the prices because both branches below use it.
                var course = await new Web.DataProvider().GetDollarCourse();

                var getPrice = await _purchaseHelper.GetPrices(Plans);

                if (getPrice != null)
                {
                    WeekPrice = getPrice.WeekPrice;
                    MonthPrice = getPrice.MonthPrice;
                    ThreeMonthPrice = getPrice.ThreeMonthPrice;

                    // cost is whatever RemoveAllDigitsAndDot leaves of the week price, with commas
                    // also removed. That one value fills the first slot of all three weekly
                    // strings.
                    var cost = WeekPrice.RemoveAllDigitsAndDot().Replace(",", string.Empty);
                    // The number passed to CalculateWeekly is how many weeks each plan counts as:
                    // 1 for the week plan, 4 for the month and 12 for three months.
                    WeekPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, WeekPrice.CalculateWeekly(1));
                    MonthPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, MonthPrice.CalculateWeekly(4));
                    ThreeMonthPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, ThreeMonthPrice.CalculateWeekly(12));

                    // Both discount strings are set only when the month saving is non-null. A null
                    // month saving leaves the three-month discount unset as well.
                    var discount = MonthPrice.CalculateSavings(WeekPrice, 4);
                    if (discount != null)
                    {
                        MonthPriceDiscount = string.Format(TranslateExtension.ProvideValue("SubDiscountFormat"), discount);
                        ThreeMonthPriceDiscount = string.Format(TranslateExtension.ProvideValue("SubDiscountFormat"), ThreeMonthPrice.CalculateSavings(WeekPrice, 12));
                    }

                    // The Byn prices are filled only when the week price contains "$" and the rate
                    // is above 1.0. Otherwise those three fields keep their earlier values, which
                    // are null on the first load.
                    if (WeekPrice.Contains("$") && course > 1.0f)
                    {
                        WeekPriceByn = WeekPrice.FormatBynPrice(course);
                        MonthPriceByn = MonthPrice.FormatBynPrice(course);
                        ThreeMonthPriceByn = ThreeMonthPrice.FormatBynPrice(course);
                    }

                    // The price properties raise no change notice when set, so this one call
                    // announces all of them together.
                    OnPropertiesChanged();
                }
                else
                {
                    // Any exception in this fallback, including one from PopAsync, is swallowed,
                    // and loading still counts as done below.
                    try
                    {
                        // Unreleased builds get fixed sample prices and the same derived strings,
                        // so the screen still renders. Here the Byn prices use the fetched rate
                        // with no dollar or rate check.
                        if (!SettingsSaver.Released)
                        {
                            WeekPrice = "$1.99";
                            MonthPrice = "$4.99";
                            ThreeMonthPrice = "$9.99";

                            var cost = WeekPrice.RemoveAllDigitsAndDot();
                            WeekPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, WeekPrice.CalculateWeekly(1));
                            MonthPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, MonthPrice.CalculateWeekly(4));
                            ThreeMonthPriceWeekly = string.Format(TranslateExtension.ProvideValue("WeekPriceInvertedShortFormat"), cost, ThreeMonthPrice.CalculateWeekly(12));
                            MonthPriceDiscount = string.Format(TranslateExtension.ProvideValue("SubDiscountFormat"), MonthPrice.CalculateSavings(WeekPrice, 4));
                            ThreeMonthPriceDiscount = string.Format(TranslateExtension.ProvideValue("SubDiscountFormat"), ThreeMonthPrice.CalculateSavings(WeekPrice, 12));

                            WeekPriceByn = WeekPrice.FormatBynPrice(course);
                            MonthPriceByn = MonthPrice.FormatBynPrice(course);
                            ThreeMonthPriceByn = ThreeMonthPrice.FormatBynPrice(course);

                            OnPropertiesChanged();

                            App.ShowLongToast(TranslateExtension.ProvideValue("CantConnectToBilling"));
                        }
                        else
                        {
                            // The popup flag is cleared before the pop, the same order that Close
                            // uses in the base class.
                            App.IsPopupPresenting = false;
                            await PopupNavigation.Instance.PopAsync();

                            App.ShowLongToast(TranslateExtension.ProvideValue("CantConnectToBilling"));
                        }
                    }
                    catch { }
                }

                // Set in both branches, so after a billing failure the load is not retried when
                // the page appears again on this instance.
                _isInited = true;
                StartFeature = _featureTransfer == 5 ? 0 : _featureTransfer;
            }

            ProgressVisibility = false;
        }
    }
}
