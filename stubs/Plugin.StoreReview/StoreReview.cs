// Stand-in for Plugin.StoreReview (not served by the registry): there is no store here, so opening
// the store listing only records the app id asked for.
namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        public string LastOpenedAppId { get; private set; }

        public void OpenStoreListing(string appId)
        {
            LastOpenedAppId = appId;
        }
    }
}
