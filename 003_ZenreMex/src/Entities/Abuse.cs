/*
 * Holds one complaint about a flat: its id, the sender's email, a type, free text and client
 * details.
 */
using Bravetec.Common.Core.Entities;

namespace ZenreMex.Entities
{
	public class Abuse
	{
		public string FlatId { get; set; }
		public string UserEmail { get; set; }
		public AbuseType Type { get; set; }
		public string UserMessage { get; set; }

		public bool IsVk { get; set; }
		public string ClientId { get; set; }
	}
}
