using System;
using Bravetec.Common.Core.Entities;
using LiteDB;
using MvvmHelpers;

namespace ZenreMex.Entities.Base
{
    /// <summary>
    /// A flat offer posted in a VK group. Two posts are the same post when their Ids are equal,
    /// so a cached copy and a database copy match. A viewed post is drawn greyed.
    /// </summary>
    public class FlatVk : ObservableObject, IFlatVk
    {
        private bool _viewed;
        private string _datePostedRelative;

        public string Id { get; set; }
        public string VkLink { get; set; }
        public string Message { get; set; }
        public DateTime DatePosted { get; set; }
        public string OwnerName { get; set; }
        public int OwnerId { get; set; }
        public string OwnerPhoto { get; set; }
        public bool Closed { get; set; }
        public DateTime DateArchived { get; set; }
        public bool Archived { get; set; }
        public Region Region { get; set; }

        public bool Viewed
        {
            get => _viewed;
            set
            {
                if (SetProperty(ref _viewed, value)) OnPropertyChanged(nameof(BackColor));
            }
        }

        [BsonIgnore]
        public string DatePostedRelative
        {
            get => _datePostedRelative;
            set => SetProperty(ref _datePostedRelative, value);
        }

        public Xamarin.Forms.Color BackColor => Viewed ? SystemMessage.ViewedColor : Xamarin.Forms.Color.White;
        public double FontSizeBig => App.FontSizeBig;
        public double FontSizeMedium => App.FontSizeMedium;

        public override bool Equals(object obj) => obj is FlatVk other && other.Id == Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
