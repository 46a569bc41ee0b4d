/*
 * Carries a single bool Result, which is set once through the constructor.
 */
namespace ZenreMex.Messages.Ads
{
    public class AdWatchedMessage : MessageBase
    {
        public bool Result { get; set; }

        public AdWatchedMessage(bool result)
        {
            Result = result;
        }
    }
}
