/*
 * Holds an IsManual flag, false by default, plus a MessageKey equal to the class name.
 */
namespace ZenreMex.Messages.Map.Filter
{
    public class CancelMapFilterSetupMessage : MessageBase
    {
        public const string MessageKey = nameof(CancelMapFilterSetupMessage);

        public bool IsManual { get; set; }
    }
}
