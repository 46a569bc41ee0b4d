/*
 * Collects fixed event-name strings as public constants on one class, grouped by screen or
 * feature: navigation bar, map, feed, filters, settings, listing card, paid-offer popups, start
 * language and new-ad loading. Values are lowercase snake_case and often differ from the C# names,
 * so trace usage by the value as well as by the name. Because each member is const, its value is
 * copied into any assembly that reads it at compile time, so a changed value only takes effect
 * where callers are rebuilt.
 */
namespace ZenreMex.Entities
{
	/// <summary>
	/// Carries no state; every member is a const string reached through the type name.
	/// </summary>
	public class Events
	{
		/// <summary>
		/// Navigation-bar taps, one per top-level page; the values use the words karta and lenta
		/// where the names say Map and Main.
		/// </summary>
		public const string OpenMapPage = "navbar_karta_click";
		public const string OpenMainPage = "navbar_lenta_click";
		public const string OpenVkPage = "navbar_vk_click";
		public const string OpenFavoritesPage = "navbar_fav_click";
		public const string OpenSettingsPage = "navbar_settings_click";
		
		/// <summary>
		/// Map screen actions; MapAreaFilterClick has the value map_draw_click, not a map_area_
		/// form.
		/// </summary>
		public const string MapFilterClick = "map_filter_click";
		public const string MapAreaFilterClick = "map_draw_click";
		public const string MapCardClick = "map_card_click";
		public const string MapUnlockClick = "map_unlock_click";
		public const string MapSubDistrictClick = "map_subdistrict_click";
		
		/// <summary>
		/// Feed display events plus the welcome screen and project news; welcome_screen_showed and
		/// news_project_showed do not start with the lenta_ prefix the other feed keys share.
		/// </summary>
		public const string WelcomeScreenShowed = "welcome_screen_showed";
		public const string LentaShowedRent = "lenta_showed_rent";
		public const string LentaShowedSell = "lenta_showed_sell";
		/// <summary>
		/// Composite format template: string.Format(LentaShowedZashkvarFormat, "rent") yields
		/// lenta_showed_rent, equal to LentaShowedRent, so the template and the fixed rent and sell
		/// keys can produce identical strings.
		/// </summary>
		public const string LentaShowedZashkvarFormat = "lenta_showed_{0}";
		public const string LentaPullToRefresh = "lenta_pull_to_refresh";
		public const string LentaCardClick = "lenta_card_click";
		public const string LentaStreetSearchChanged = "lenta_streetsearch_changed";
		public const string ProjectNewsShowed = "news_project_showed";
		
		/// <summary>
		/// Filter-screen actions. Most end in _click, but the audience and restriction toggles from
		/// FilterForMen to FilterNoAnimals have no suffix, and MainFilterClick is just
		/// filter_click.
		/// </summary>
		public const string MainFilterClick = "filter_click";
		public const string StreetSearchAdd = "street_search_add";
		public const string FilterSubwayClick = "filter_subway_click";
		public const string FilterDistrictClick = "filter_district_click";
		public const string FilterSubDistrictClick = "filter_subdistrict_click";
		public const string FilterRentClick = "filter_rent_click";
		public const string FilterSaleClick = "filter_sale_click";
		public const string FilterPushesClick = "filter_push_click";
		public const string FilterForMen = "filter_formen";
		public const string FilterForWomen = "filter_forwomen";
		public const string FilterForFamily = "filter_forfamily";
		public const string FilterNoStudents = "filter_nostudents";
		public const string FilterNoKids = "filter_nokids";
		public const string FilterNoAnimals = "filter_noanimals";
		public const string FilterWallMaterialClick = "filter_wallmaterial_click";
		public const string FilterBuildingTypeClick = "filter_buildingtype_click";
		
		/// <summary>
		/// Settings-screen counterparts of the filter keys, with the same endings under a settings_
		/// prefix instead of filter_.
		/// </summary>
		public const string SettingsSubwayClick = "settings_subway_click";
		public const string SettingsFAQClick = "settings_faq_click";
		public const string SettingsDistrictClick = "settings_district_click";
		public const string SettingsSubDistrictClick = "settings_subdistrict_click";
		public const string SettingsPushesClick = "settings_push_click";
		public const string SettingsNoPhotoClick = "settings_nophoto_click";
		public const string SettingsOutsideMapClick = "settings_outsidemap_click";
		public const string SettingsForMen = "settings_formen";
		public const string SettingsForWomen = "settings_forwomen";
		public const string SettingsForFamily = "settings_forfamily";
		public const string SettingsNoStudents = "settings_nostudents";
		public const string SettingsNoKids = "settings_nokids";
		public const string SettingsNoAnimals = "settings_noanimals";
		public const string SettingsWallMaterialClick = "settings_wallmaterial_click";
		public const string SettingsBuildingTypeClick = "settings_buildingtype_click";
		/// <summary>
		/// Language choices in settings; unlike the keys around them these values have no settings_
		/// prefix, and they are separate from the StartLanguage keys further down.
		/// </summary>
		public const string SettingsLanguageEnglish = "language_english";
		public const string SettingsLanguageGeorgian = "language_georgian";
		public const string SettingsLanguagePolish = "language_polish";
		public const string SettingsLanguageUkrainian = "language_ukrainian";
		public const string SettingsLanguageRussian = "language_russian";
		public const string SettingsLanguageBelarussian = "language_belarussian";
		public const string SettingsNewsOpen = "settings_news_open";
		public const string SettingsStreetSearchOpen = "settings_street_search_open";
		/// <summary>
		/// These two values also have no settings_ prefix: rate_app_click and
		/// flatty_subscription_click.
		/// </summary>
		public const string SettingsRateAppClick = "rate_app_click";
		public const string SettingsFlattySubscriptionClick = "flatty_subscription_click";
		public const string SettingsReturnHiddenClick = "settings_return_hided_click";
		public const string SettingsTermsOfUseClick = "settings_termsofuse_click";
		public const string SettingsPrivacyPolicyClick = "settings_privacypolicy_click";
		
		/// <summary>
		/// Share, hide and complain each have a 3dot key and a bottom key; add and remove favorite
		/// each have a 3dot key and a plain key.
		/// </summary>
		public const string CardShare3Dot = "card_3dot_share";
		public const string CardHide3Dot = "card_3dot_hide";
		public const string CardComplain3Dot = "card_3dot_complain";
		public const string CardAddFavorite3Dot = "card_3dot_addfavorite";
		public const string CardRemoveFavorite3Dot = "card_3dot_removefavorite";
		public const string CardCancel3Dot = "card_3dot_cancel";
		public const string CardShareBottom = "card_share_bottom";
		public const string CardHideBottom = "card_hide_bottom";
		public const string CardComplainBottom = "card_complain_bottom";
		public const string CardAddFavorite = "card_addfavorite";
		public const string CardRemoveFavorite = "card_removefavorite";
		public const string CardViewAllPhotosClick = "card_viewallphotos_click";
		public const string CardMapClick = "card_map_click";
		/// <summary>
		/// The value card_call has no _click ending, and CardNoteClick on the line below maps to
		/// card_note_bottom.
		/// </summary>
		public const string CardCallClick = "card_call";
		public const string CardSourceClick = "card_source";
		public const string CardNoteClick = "card_note_bottom";
		public const string CardWatchAd = "card_watch_ad";
		public const string CardOffAdsClick = "card_offads_click";
		public const string CardCallsBlocked = "card_calls_blocked";
		public const string CardSubDistrictClick = "card_subdistrict_click";
		
		/// <summary>
		/// The names say PremiumBanner but the values use the popup2x_ prefix; the Continue keys
		/// split by plan length, with three months written 3month in the value.
		/// </summary>
		public const string PremiumBannerConfirmPayment = "popup2x_confirm_payment";
		public const string PremiumBannerShowed = "popup2x_showed";
		public const string PremiumBannerShowClicked = "popup2x_show_clicked";
		public const string PremiumBannerHideClicked = "popup2x_hide_clicked";
		public const string PremiumBannerCrossClicked = "popup2x_cross_clicked";
		public const string PremiumBannerContinueClickedWeek = "popup2x_continue_clicked_week";
		public const string PremiumBannerContinueClickedMonth = "popup2x_continue_clicked_month";
		public const string PremiumBannerContinueClickedThreeMonth = "popup2x_continue_clicked_3month";
		public const string PremiumBannerSubscriptionActivated = "popup2x_subscription_activated";
		
		/// <summary>
		/// Subscription page keys repeat the continue, confirm and activated steps of the popup2x
		/// set under the popup_premium_ prefix, adding a blue variant, two link clicks and a cross
		/// click.
		/// </summary>
		public const string SubscriptionsPageShowed = "popup_premium_showed";
		public const string SubscriptionsPageBlueShowed = "popup_premium_blue_showed";
		public const string SubscriptionsPageConfirmPayment = "popup_premium_confirm_payment";
		public const string SubscriptionsPageContinueClickedWeek = "popup_premium_continue_clicked_week";
		public const string SubscriptionsPageContinueClickedMonth = "popup_premium_continue_clicked_month";
		public const string SubscriptionsPageContinueClickedThreeMonth = "popup_premium_continue_clicked_3month";
		public const string SubscriptionsPageSubscriptionActivated = "popup_premium_subscription_activated";
		public const string SubscriptionsPageTermsOfUseClick = "popup_premium_termsofuse_click";
		public const string SubscriptionsPagePrivacyPolicyClick = "popup_premium_privacypolicy_click";
		public const string SubscriptionsPageCrossClick = "popup_premium_cross_clicked";
		
		/// <summary>
		/// Three-day trial popup keys under popup_3day_: several separate show keys, then cross,
		/// continue, payment confirmation and activation.
		/// </summary>
		public const string TrialBannerShowed = "popup_3day_showed";
		public const string TrialBannerShowedOnSecondRun = "popup_3day_showed_2nd_run";
		public const string TrialBannerShowed2 = "popup_3day_showed2";
		public const string TrialBannerShowed3 = "popup_3day_showed3";
		public const string TrialBannerCrossClick = "popup_3day_cross_clicked";
		public const string TrialBannerContinueClicked = "popup_3day_continue_clicked";
		public const string TrialBannerConfirmPayment = "popup_3day_confirm_payment";
		public const string TrialBannerSubscriptionActivated = "popup_3day_subscription_activated";
		/// <summary>
		/// Does not share the popup_3day_ prefix: its value is trial_on_first_premium_action.
		/// </summary>
		public const string TrialBannerShowedFirstPremiumUsage = "trial_on_first_premium_action";

		/// <summary>
		/// Seven-day counterparts: each _week constant matches the three-day key with the same base
		/// name, with popup_7day_ in place of popup_3day_.
		/// </summary>
		public const string TrialBannerShowed_week = "popup_7day_showed";
		public const string TrialBannerShowedOnSecondRun_week = "popup_7day_showed_2nd_run";
		public const string TrialBannerShowed2_week = "popup_7day_showed2";
		public const string TrialBannerShowed3_week = "popup_7day_showed3";
		public const string TrialBannerCrossClick_week = "popup_7day_cross_clicked";
		public const string TrialBannerContinueClicked_week = "popup_7day_continue_clicked";
		public const string TrialBannerConfirmPayment_week = "popup_7day_confirm_payment";
		public const string TrialBannerSubscriptionActivated_week = "popup_7day_subscription_activated";

		/// <summary>
		/// Start-screen language keys ending in two-letter codes; four languages appear here
		/// against six in the settings set.
		/// </summary>
		public const string StartLanguageRussian = "start_ru";
		public const string StartLanguageEnglish = "start_en";
		public const string StartLanguageBelorussian = "start_by";
		public const string StartLanguageGeorgian = "start_ge";

		/// <summary>
		/// Loading more at the bottom of the feed, and new-ad arrivals on the feed, VK and map
		/// screens.
		/// </summary>
		public const string LentaLoadBottom = "lenta_load_bottom";
		public const string LentaNewAds = "lenta_new_ads";
		public const string VkNewAds = "vk_new_ads";
		public const string MapNewAds = "map_new_ads";
	}
}
