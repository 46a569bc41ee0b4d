/*
 * Holds one listing's contact details: a phone number, separate numbers for messenger apps, a
 * Telegram nick, a name and two integer call-window bounds.
 */
namespace ZenreMex.Entities.Base.BravetecFlats
{
    public class ContactInfo
    {
        public string Id { get; set; }
        public string Phone { get; set; }
        public string ViberPhone { get; set; }
        public string WhatsAppPhone { get; set; }
        public string TelegramNick { get; set; }
        public string Name { get; set; }
        public int CallFrom { get; set; }
        public int CallTo { get; set; }
    }
}
