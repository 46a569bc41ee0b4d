/*
 * Carries one IsActive flag, supplied to the constructor and settable later on.
 */
namespace ZenreMex.Messages.Services
{
    public class SendDeviceTokenMessage : MessageBase
    {
        public bool IsActive { get; set; }

        public SendDeviceTokenMessage(bool isActive)
        {
            IsActive = isActive;
        }
    }
}
