/*
 * Handles a tap on this part of AbusePage by giving input focus to AbuseTypePicker.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbusePage
    {
        /// <summary>
        /// The null-conditional call does nothing when AbuseTypePicker is null.
        /// </summary>
        void AbuseTypePickerTapped(object sender, EventArgs args) =>
            AbuseTypePicker?.Focus();
    }
}
