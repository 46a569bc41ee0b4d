/*
 * Carries no data, and nothing is defined beyond what MessageBase provides.
 */
namespace ZenreMex.Messages.Subscriptions
{
    public class SubscriptionWindowClosedMessage : MessageBase
    { }
}
