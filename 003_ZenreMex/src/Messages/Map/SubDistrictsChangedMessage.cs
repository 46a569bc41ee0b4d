/*
 * Its only member is MessageKey, set by nameof to the class name.
 */
namespace ZenreMex.Messages.Map
{
    public class SubDistrictsChangedMessage : MessageBase
    {
        public const string MessageKey = nameof(SubDistrictsChangedMessage);

    }
}
