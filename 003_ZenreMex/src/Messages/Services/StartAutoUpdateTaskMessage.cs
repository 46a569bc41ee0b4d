/*
 * A member-free message type deriving directly from MessageBase with no added state.
 */
namespace ZenreMex.Messages.Services
{
    public class StartAutoUpdateTaskMessage : MessageBase
    { }
}
