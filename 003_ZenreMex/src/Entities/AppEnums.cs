namespace ZenreMex.Entities
{
    /// <summary>
    /// The tabs of the main page, as App.CurrentPageType and PageChangedMessage report them.
    /// </summary>
    public enum PageType
    {
        Default,
        MapPage,
        FavoritesPage,
        SettingsPage,
        FlatDetailsPage
    }

    /// <summary>
    /// The feature that opened the premium offer. The offer pages test the number: 5 (Trial,
    /// from the "tired of waiting" button on a waiting flat) puts the call-first card first.
    /// </summary>
    public enum PremiumFeature
    {
        AdditionalFilters = 0,
        NoAds = 3,
        Trial = 5
    }
}
