/*
 * Derives from MessageBase and carries one string Id, passed in at construction and settable
 * afterwards.
 */
namespace ZenreMex.Messages.UserNotes
{
    public class NoteRemovedMessage : MessageBase
    {

        public string Id { get; set; }

        public NoteRemovedMessage(string id)
        {
            this.Id = id;
        }

    }
}
