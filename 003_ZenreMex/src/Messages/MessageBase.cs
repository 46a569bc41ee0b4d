namespace ZenreMex.Messages
{
    /// <summary>
    /// Base of every message sent through App.SendMessage. The MessagingCenter key of a message is
    /// its class name (App.SendMessage sends with message.GetType().Name), so the Key and
    /// MessageKey constants that subscribers read are the class names too.
    /// </summary>
    public class MessageBase
    {
    }
}
