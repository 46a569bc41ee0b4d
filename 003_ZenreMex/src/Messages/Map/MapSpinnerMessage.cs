/*
 * Carries Show and Top flags, set through one of two constructors.
 */
namespace ZenreMex.Messages.Map
{
    public class MapSpinnerMessage : MessageBase
    {
        public const string MessageKey = nameof(MapSpinnerMessage);

        public bool Show { get; set; }
        public bool Top { get; set; }

        /// <summary>
        /// With this constructor Top keeps its default, false.
        /// </summary>
        public MapSpinnerMessage(bool show)
        {
            Show = show;
        }

        public MapSpinnerMessage(bool top, bool show)
        {
            Top = top;
            Show = show;
        }
    }
}
