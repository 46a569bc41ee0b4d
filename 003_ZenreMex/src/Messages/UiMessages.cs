using ZenreMex.Entities;

namespace ZenreMex.Messages
{
    /// <summary>
    /// The first run is over: App swaps in the main page.
    /// </summary>
    public class SetMainPageMessage : MessageBase
    {
    }

    /// <summary>
    /// A tab of the main page was opened.
    /// </summary>
    public class PageChangedMessage : MessageBase
    {
        public const string MessageKey = nameof(PageChangedMessage);

        public PageType PageType { get; }

        public PageChangedMessage(PageType pageType)
        {
            PageType = pageType;
        }
    }

    public class LanguageChangedMessage : MessageBase
    {
    }

    public class AdTypeChangedMessage : MessageBase
    {
        public const string MessageKey = nameof(AdTypeChangedMessage);
    }

    public class ScrollToTopMessage : MessageBase
    {
    }

    public class HidePremiumBannerMessage : MessageBase
    {
    }

    public class InvalidVersionMessage : MessageBase
    {
    }

    public class VkPageInitedMessage : MessageBase
    {
    }

    public class GoToPremiumMessage : MessageBase
    {
    }

    public class LikeTappedMessage : MessageBase
    {
    }

    public class ShareTappedMessage : MessageBase
    {
    }

    /// <summary>
    /// An analytics event by name.
    /// </summary>
    public class FlurryMessage : MessageBase
    {
        public string EventName { get; }

        public FlurryMessage(string eventName)
        {
            EventName = eventName;
        }
    }

    /// <summary>
    /// Enough new flats were shown without an ad.
    /// </summary>
    public class AdRequestMessage : MessageBase
    {
    }

    /// <summary>
    /// A metro filter row was ticked or unticked; the field of the other city stays null.
    /// </summary>
    public class MetroFilterItemSelectedChangedMessage : MessageBase
    {
        public MetroMinskFilterItem ItemMinsk { get; set; }
        public MetroWarsawFilterItem ItemWarsaw { get; set; }
    }

    public class BuildingTypeItemSelectedChangedMessage : MessageBase
    {
        public BuildingTypeFilterItem Item;

        public BuildingTypeItemSelectedChangedMessage(BuildingTypeFilterItem item)
        {
            Item = item;
        }
    }
}
