using System.Collections.Generic;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;

namespace ZenreMex.Messages
{
    /// <summary>
    /// Asks the flat source to fetch updates; true asks for a forced full update.
    /// </summary>
    public class AutoUpdateMessage : MessageBase
    {
        public const string Key = nameof(AutoUpdateMessage);

        public bool IsFromForceRefresh { get; }

        public AutoUpdateMessage(bool isFromForceRefresh)
        {
            IsFromForceRefresh = isFromForceRefresh;
        }
    }

    /// <summary>
    /// Asks the lists to refresh their relative times.
    /// </summary>
    public class RefreshViewMessage : MessageBase
    {
    }

    /// <summary>
    /// Asks every holder of hidden flats to show them again.
    /// </summary>
    public class ResetHiddenMessage : MessageBase
    {
        public const string Key = nameof(ResetHiddenMessage);
        public const string MessageKey = Key;
    }

    /// <summary>
    /// Tells whether a server update is running.
    /// </summary>
    public class IsRefreshingMessage : MessageBase
    {
        public bool IsRefreshing { get; }

        public IsRefreshingMessage(bool isRefreshing)
        {
            IsRefreshing = isRefreshing;
        }
    }

    /// <summary>
    /// What a server update brought; a list the update did not carry stays null.
    /// </summary>
    public class ApiUpdatesMessage : MessageBase
    {
        public List<FlatMobile> NewFlats { get; set; }
        public List<string> ArchivedFlats { get; set; }
        public List<FlatMobile> FixedFlats { get; set; }
        public List<FlatVk> VkFlats { get; set; }
        public List<string> ArchivedVkFlats { get; set; }
        public List<SystemMessage> SystemMessages { get; set; }
    }

    /// <summary>
    /// News messages arrived or were read.
    /// </summary>
    public class SystemNewsMessage : MessageBase
    {
    }

    /// <summary>
    /// The flat cache was cleared; true when the lists must reload.
    /// </summary>
    public class ClearFlatsListMessage : MessageBase
    {
        public bool Reload { get; }

        public ClearFlatsListMessage(bool reload)
        {
            Reload = reload;
        }
    }

    /// <summary>
    /// A flat was liked or unliked.
    /// </summary>
    public class ChangeLikeMessage : MessageBase
    {
        public const string MessageKey = nameof(ChangeLikeMessage);

        public string FlatId { get; }
        public bool NewValue { get; }

        public ChangeLikeMessage(string flatId, bool newValue)
        {
            FlatId = flatId;
            NewValue = newValue;
        }
    }

    public class ActualizationNeededMessage : MessageBase
    {
    }

    public class ActualizationCompletedMessage : MessageBase
    {
    }
}
