/*
 * Holds the header, body text and image string of one premium feature entry.
 */
namespace ZenreMex.Entities
{
    public class PremiumFeatureItem
    {
        public string Header { get; set; }

        public string Text { get; set; }

        public string Image { get; set; }
    }
}
