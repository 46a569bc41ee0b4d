/*
 * Decides whether a listing's stay conditions pass the filter toggles held on App, and applies the
 * checks only when the ad type is Rent.
 */
using static Bravetec.Common.Core.Entities.AdType;
using ZenreMex.Entities.Base;

namespace ZenreMex.Utils.Extensions
{
    public static class ConditionsExtension
    {
        public static bool AreConditionsInFilter(this Conditions value)
        {
            if (App.AdType == Rent)
            {
                // Each line is a one-way requirement: a toggle that is on rejects a listing
                // lacking that condition, and a toggle that is off never rejects.
                if (!value.CheckInAnyTime && App.CheckInAnyTime) return false;
                if (!value.Foreign && App.Foreign) return false;
                if (!value.Animals && App.Animals) return false;
                if (!value.Children && App.Children) return false;
                if (!value.Smoke && App.Smoke) return false;
                if (!value.AccountingDocs && App.AccountingDocs) return false;
                if (!value.PreCleaning && App.PreCleaning) return false;
            }

            return true;
        }
    }
}
