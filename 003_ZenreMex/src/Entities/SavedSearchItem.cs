/*
 * Holds only the name of one saved search.
 */
namespace ZenreMex.Entities
{
    public class SavedSearchItem
    {
        public string Name { get; set; }
    }
}
