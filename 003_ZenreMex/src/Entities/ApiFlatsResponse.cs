/*
 * Holds one flats API reply: an optional ad, new and fixed flats, VK flats, archived flats given
 * as strings for each feed, and system messages.
 */
using System.Collections.Generic;
using ZenreMex.Entities.Base;

namespace ZenreMex.Entities
{
	public class ApiFlatsResponse
	{
		public Ad Ad { get; set; }
		/// <summary>
		/// Each list is created empty up front, so an instance built without setting it reads as
		/// empty rather than null.
		/// </summary>
		public List<FlatMobile> NewFlats { get; set; } = new List<FlatMobile>();
		public List<string> ArchivedFlats { get; set; } = new List<string>();
		public List<FlatMobile> FixedFlats { get; set; } = new List<FlatMobile>();
		public List<FlatVk> VkFlats { get; set; } = new List<FlatVk>();
		public List<string> ArchivedFlatsVk { get; set; } = new List<string>();
		public List<SystemMessage> SystemMessages { get; set; } = new List<SystemMessage>();
	}
}
