/*
 * Carries an Id and the NoteText, both set by the constructor and settable later.
 */
using Xamarin.Forms;

namespace ZenreMex.Messages.UserNotes
{
    public class NoteAddedMessage : MessageBase
    {
        public string Id { get; set; }
        public string NoteText { get; set; }

        public NoteAddedMessage(string id, string noteText)
        {
            Id = id;
            NoteText = noteText;
        }
    }
}
