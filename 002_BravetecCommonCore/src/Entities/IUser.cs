/*
 * A user profile: id, email, rating, search filter, connection and device identifiers, platform,
 * ad type, language and sort type.
 */
using System;

namespace Bravetec.Common.Core.Entities
{
    public interface IUser
    {
        string Id { get; set; }
        IFilterOption Filter { get; set; }
        DateTime DateLastUpdated { get; set; }
        string Email { get; set; }       
        int Rating { get; set; }

        string ConnectionId { get; set; }
        string DeviceToken { get; set; }
        Platform Platform { get; set; }
        AdType AdType { get; set; }
        Language Language { get; set; }

        SortType SortType { get; set; }
    }
}
