using System;
using MvvmHelpers;

namespace ZenreMex.Entities.Base
{
    /// <summary>
    /// Base of the rows kept in the local database. SqliteId is the row key of types that have no
    /// Id of their own (LiteDbEngine fills it on insert). Property changes are announced so that
    /// rows can be bound directly.
    /// </summary>
    public class SqliteEntity : ObservableObject
    {
        public Guid SqliteId { get; set; }
    }
}
