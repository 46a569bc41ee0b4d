/*
 * A message with no data of its own; only its type distinguishes it.
 */
namespace ZenreMex.Messages.Ads
{
    public class ShowAdMessage : MessageBase
    {
        public ShowAdMessage()
        {
        }
    }
}
