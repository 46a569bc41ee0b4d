/*
 * An empty MessageBase subclass with no fields or constructor of its own.
 */
namespace ZenreMex.Messages.SavedSearches
{
    public class SavedSearchesChangedMessage : MessageBase
    { }
}
