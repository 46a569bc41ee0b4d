/*
 * Carries IsActiveNow, set by the constructor, and a MessageKey that nameof sets to the class
 * name.
 */
namespace ZenreMex.Messages.Subscriptions
{
    public class SubscriptionStatusChangedMessage : MessageBase
    {
        public const string MessageKey = nameof(SubscriptionStatusChangedMessage);

        public bool IsActiveNow { get; set; }

        public SubscriptionStatusChangedMessage(bool isActiveNow)
        {
            IsActiveNow = isActiveNow;
        }
    }
}
