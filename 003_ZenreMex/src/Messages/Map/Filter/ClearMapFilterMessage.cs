/*
 * Carries no data; MessageKey holds the class name, ClearMapFilterMessage, through nameof.
 */
namespace ZenreMex.Messages.Map.Filter
{
    public class ClearMapFilterMessage : MessageBase
    {
        public const string MessageKey = nameof(ClearMapFilterMessage);

        public ClearMapFilterMessage()
        {
        }
    }
}
