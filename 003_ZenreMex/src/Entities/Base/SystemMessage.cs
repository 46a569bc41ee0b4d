/*
 * Holds one news item and the values its list cell binds to. Setting Viewed also raises a change
 * for BackColor, so a bound row turns grey as soon as it is marked read.
 */
using System;
using MvvmHelpers;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Entities.Base
{
    /// <summary>
    /// A news item from the app's team. A read item is drawn greyed.
    /// </summary>
    public class SystemMessage : ObservableObject
    {
        /// <summary>
        /// FlatVk uses this grey for viewed posts too.
        /// </summary>
        internal static readonly Xamarin.Forms.Color ViewedColor = Xamarin.Forms.Color.FromHex("#F0F0F0");

        private bool _viewed;

        public string Id { get; set; }
        public DateTime DatePosted { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }

        public bool Viewed
        {
            get => _viewed;
            set
            {
                // BackColor is announced only when Viewed actually changed.
                if (SetProperty(ref _viewed, value)) OnPropertyChanged(nameof(BackColor));
            }
        }

        /// <summary>
        /// Recomputed on each read, so the text ages with the clock.
        /// </summary>
        public string DatePostedRelative => DatePosted.ToRelativeTimeString();
        public Xamarin.Forms.Color BackColor => Viewed ? ViewedColor : Xamarin.Forms.Color.White;
        public double FontSizeMedium => App.FontSizeMedium;
    }
}
