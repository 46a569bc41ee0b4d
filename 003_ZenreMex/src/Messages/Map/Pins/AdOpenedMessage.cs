/*
 * Carries a FlatId string given to the constructor.
 */
namespace ZenreMex.Messages.Map.Pins
{
    public class AdOpenedMessage : MessageBase
    {
        public const string Key = nameof(AdOpenedMessage);
        /// <summary>
        /// Same value as Key, the class name, so either constant matches.
        /// </summary>
        public const string MessageKey = Key;

        public string FlatId { get; set; }

        public AdOpenedMessage(string flatId)
        {
            FlatId = flatId;
        }
    }
}
