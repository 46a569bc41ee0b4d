/*
 * Describes one ad to show: banner or not, creative and lead URLs, campaign id.
 */
namespace ZenreMex.Entities
{
	public class Ad
	{
		public bool IsBanner { get; set; }
		public string CreativeUrl { get; set; }
		public string LeadUrl { get; set; }
		public string CampaignId { get; set; }
	}
}
