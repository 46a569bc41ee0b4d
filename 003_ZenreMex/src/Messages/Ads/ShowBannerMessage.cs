/*
 * Carries one bool Show, given to the constructor and settable afterwards.
 */
namespace ZenreMex.Messages.Ads
{
    public class ShowBannerMessage : MessageBase
    {
        public bool Show { get; set; }

        public ShowBannerMessage(bool show)
        {
            Show = show;
        }
    }
}
