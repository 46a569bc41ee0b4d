/*
 * An empty MessageBase subclass; its type alone tells it apart from others.
 */
namespace ZenreMex.Messages.CallControl
{
    public class RelatedTappedMessage : MessageBase
    {
    }
}
