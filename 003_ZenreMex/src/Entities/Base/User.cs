/*
 * Stores a user's email in an entity that derives from SqliteEntity.
 */
namespace ZenreMex.Entities.Base
{
    public class User : SqliteEntity
    {
        public string Email { get; set; }
    }
}
