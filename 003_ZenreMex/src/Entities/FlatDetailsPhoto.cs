/*
 * Wraps one photo string for a flat's details.
 */
namespace ZenreMex.Entities
{
	public class FlatDetailsPhoto
	{
		public string Photo { get; set; }
	}
}
