/*
 * Its only member is MessageKey, the class name produced by nameof.
 */
namespace ZenreMex.Messages.Map
{
    public class HideFlatCardMessage : MessageBase
    {
        public const string MessageKey = nameof(HideFlatCardMessage);
    }
}
