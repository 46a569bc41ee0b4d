/*
 * Splits related listings into active and archived lists, both created empty rather than null.
 */
using System.Collections.Generic;

namespace ZenreMex.Entities
{
	public class ApiRelatedResponse
	{
		public List<ArchiveFlat> ActiveAds { get; set; } = new List<ArchiveFlat>();
		public List<ArchiveFlat> ArchivedAds { get; set; } = new List<ArchiveFlat>();
	}
}
