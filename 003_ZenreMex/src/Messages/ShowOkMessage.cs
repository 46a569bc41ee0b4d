/*
 * Carries a single Show flag, passed in through the constructor.
 */
namespace ZenreMex.Messages
{
    public class ShowOkMessage : MessageBase
    {
        public bool Show { get; set; }

        public ShowOkMessage(bool show)
        {
            Show = show;
        }
    }
}
