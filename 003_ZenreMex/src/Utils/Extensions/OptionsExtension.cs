/*
 * Checks a listing's amenities and tenant restrictions against App's filter toggles.
 */
using ZenreMex.Entities.Base;
using static Bravetec.Common.Core.Entities.AdType;

namespace ZenreMex.Utils.Extensions
{
    public static class OptionsExtension
    {
        public static bool AreOptionsInFilter(this FlatOptions value)
        {
            // Amenity toggles only demand a feature, and only for rent ads.
            if (App.AdType == Rent)
            {
                if (!value.Wifi && App.WiFi) return false;
                if (!value.Jakuzi && App.Jakuzi) return false;
                if (!value.FirePlace && App.FirePlace) return false;
                if (!value.Balcony && App.Balcony) return false;
            }

            // Restriction checks run only for premium users; each rejects a listing that carries a
            // flag when the matching "No" toggle is set.
            if (!App.IsPremiumUser) return true;

            if (value.Male && App.NoMale) return false;
            if (value.Female && App.NoFemale) return false;
            if (value.NoAnimals && App.NoAnimals) return false;
            if (value.NoChildren && App.NoChildren) return false;
            if (value.Family && App.NoFamily) return false;
            if (value.NoStudents && App.NoStudents) return false;

            return true;
        }
    }
}
