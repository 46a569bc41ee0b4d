using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using LiteDB;
using Xamarin.Forms;
using ZenreMex.Entities.Base;
using ZenreMex.Messages;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Entities
{
    /// <summary>
    /// A row of a saved filter list: the saved rows are the chosen values; the settings page shows
    /// one row per value and ticks the saved ones. Ticking or unticking a row tells the settings
    /// page at once (a plain MessagingCenter send, so the page's own "changed by code" flag still
    /// holds when the handler runs). IsSelected is not stored.
    /// </summary>
    public abstract class FilterItem<T> : SqliteEntity
    {
        private bool _isSelected;

        public T EnumValue { get; set; }

        [BsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value)) OnSelectedChanged();
            }
        }

        public bool IsVisible => true;

        public virtual string Name => EnumValue.ToString().ProvideValue();

        protected abstract void OnSelectedChanged();

        protected static void Send<TMessage>(TMessage message) where TMessage : MessageBase
        {
            MessagingCenter.Send(message, typeof(TMessage).Name);
        }
    }

    public class MetroMinskFilterItem : FilterItem<Metro>
    {
        public MetroMinskFilterItem()
        {
        }

        public MetroMinskFilterItem(Metro enumValue)
        {
            EnumValue = enumValue;
        }

        /// <summary>
        /// A whole line rather than one station.
        /// </summary>
        public bool IsLine { get; set; }

        public override string Name => EnumValue.GetShortDescription();

        protected override void OnSelectedChanged() => Send(new MetroFilterItemSelectedChangedMessage { ItemMinsk = this });
    }

    public class MetroWarsawFilterItem : FilterItem<MetroWarsaw>
    {
        public bool IsLine { get; set; }

        public override string Name => EnumValue.GetShortDescription();

        protected override void OnSelectedChanged() => Send(new MetroFilterItemSelectedChangedMessage { ItemWarsaw = this });
    }

    public class WallMaterialFilterItem : FilterItem<WallMaterial>
    {
        protected override void OnSelectedChanged() => Send(new WallMaterialItemSelectedChangedMessage(this));
    }

    public class BuildingTypeFilterItem : FilterItem<BuildingType>
    {
        protected override void OnSelectedChanged() => Send(new BuildingTypeItemSelectedChangedMessage(this));
    }

    /// <summary>
    /// A row of the Minsk sub-district picker (not stored). A change the user makes marks the
    /// sub-district filter as changed; App.ChangeProgrammatically is raised while code fills it.
    /// </summary>
    public class MinskSubDistrictMenuItem : MvvmHelpers.ObservableObject
    {
        private bool _isSelected;
        private bool _isVisible;

        public MinskSubDistrict EnumValue { get; set; }

        public string Name => EnumValue.ToString().ProvideValue();

        public double Height { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value) && !App.ChangeProgrammatically) App.SubDistrictChanged = true;
            }
        }
    }
}
