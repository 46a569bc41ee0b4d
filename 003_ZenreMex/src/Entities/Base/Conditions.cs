/*
 * Groups a listing's rental rules as flags and integers: check-in and check-out times split into
 * hour and minute, rule and document flags, a prepay amount and the accepted payment kinds.
 */
namespace ZenreMex.Entities.Base
{
    public class Conditions
    {
        public bool CheckInAnyTime { get; set; }
        /// <summary>
        /// Times are plain ints with no range check, so values such as 25 or 70 are accepted as
        /// given.
        /// </summary>
        public int CheckInTimeHour { get; set; }
        public int CheckInTimeMinute { get; set; }
        public int CheckOutTimeHour { get; set; }
        public int CheckOutTimeMinute { get; set; }
        public bool Passport { get; set; }
        public bool AccountingDocs { get; set; }
        public bool PreCleaning { get; set; }
        public bool Children { get; set; }
        public bool Animals { get; set; }
        public bool Foreign { get; set; }

        /// <summary>
        /// Smoke, Foreign, Animals and Children each have a matching Filled flag below; nothing
        /// here ties a pair together, so callers set both.
        /// </summary>
        public bool Smoke { get; set; }
        public bool SmokeFilled { get; set; }
        public bool ForeignFilled { get; set; }
        public bool AnimalsFilled { get; set; }
        public bool ChildrenFilled { get; set; }


        public int Prepay { get; set; }
        public bool Cash { get; set; }
        public bool Card { get; set; }
        public bool Crypto { get; set; }
    }
}
