/*
 * Carries a list of map pins in PinSet, passed to the constructor.
 */
using System.Collections.Generic;
using Xamarin.Forms.GoogleMaps;

namespace ZenreMex.Messages.Map.Pins
{
    public class AddPinMessage : MessageBase
    {
        public const string MessageKey = nameof(AddPinMessage);

        /// <summary>
        /// No constructor fills Pin, so it stays null unless set directly.
        /// </summary>
        public Pin Pin { get; set; }
        public List<Pin> PinSet { get; set; }

        public AddPinMessage(List<Pin> pinSet)
        {
            PinSet = pinSet;
        }
    }
}
