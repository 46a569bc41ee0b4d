/*
 * Carries two flags, ReloadPage and Interrupted, both false unless set through an initializer.
 */
namespace ZenreMex.Messages.Map.Pins
{
    public class ClearPinsMessage : MessageBase
    {
        public const string MessageKey = nameof(ClearPinsMessage);

        public bool ReloadPage { get; set; }
        public bool Interrupted { get; set; }
    }
}
