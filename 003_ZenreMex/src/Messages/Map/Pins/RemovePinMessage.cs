/*
 * Carries one FlatId, set by the constructor, and a MessageKey equal to its class name.
 */
namespace ZenreMex.Messages.Map.Pins
{
    public class RemovePinMessage : MessageBase
    {
        public const string MessageKey = nameof(RemovePinMessage);

        public string FlatId { get; set; }

        public RemovePinMessage(string flatId)
        {
            FlatId = flatId;
        }
    }
}
