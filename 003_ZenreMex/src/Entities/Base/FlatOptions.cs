/*
 * Lists a flat's amenities and building traits, mostly as bool flags, plus text fields kept as
 * parsed, parallel int fields for year, floor and areas, and enum values for wall material,
 * renovation, status, project and building type. Flat holds one instance as its Options. The only
 * logic is FloorFormatted, which rewrites the Floor text for display and leaves the stored text
 * untouched.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;

namespace ZenreMex.Entities.Base
{
    public class FlatOptions : SqliteEntity
    {
        /// <summary>
        /// A plain string, separate from the Conditions class that Flat holds; nothing here links
        /// the two.
        /// </summary>
        public string Conditions { get; set; }
        public bool Furniture { get; set; }
        public bool KitchenFurniture { get; set; }
        public bool Cooker { get; set; }
        public bool Fridge { get; set; }
        public bool Washer { get; set; }
        public bool Tv { get; set; }
        public bool Internet { get; set; }
        public bool Balcony { get; set; }
        public bool Conditioner { get; set; }
        public bool Microwave { get; set; }
        public bool ParkingPlace { get; set; }
        public string CallTime { get; set; }
        /// <summary>
        /// The year is kept both as raw text and as YearBuiltInt; nothing here keeps the two in
        /// step.
        /// </summary>
        public string YearBuilt { get; set; }
        public int YearBuiltInt { get; set; }
        /// <summary>
        /// Square stays as text, while TotalSquare, LivingSquare and KitchenSquare hold separate
        /// int areas set on their own.
        /// </summary>
        public string Square { get; set; }
        public string Floor { get; set; }

        /// <summary>
        /// Replaces every "из" in Floor with "/", so "3 из 9" becomes "3 / 9"; a null or empty
        /// Floor yields null rather than an empty string.
        /// </summary>
        public string FloorFormatted => Floor.IsNotNullOrEmpty() ? Floor.Replace("из", "/") : null;

        /// <summary>
        /// FloorNumber and FloorTotal are set apart from the Floor text, and FloorFormatted reads
        /// only Floor.
        /// </summary>
        public int FloorNumber { get; set; }
        public int FloorTotal { get; set; }
        public string CeilingHeight { get; set; }

        public bool Male { get; set; }

        public bool Female { get; set; }

        public bool Family { get; set; }

        public bool NoAnimals { get; set; }

        public bool NoStudents { get; set; }

        public bool NoChildren { get; set; }

        public WallMaterial WallMaterial { get; set; }

        public Renovation Renovation { get; set; }

        public Status Status { get; set; }

        public Project Project { get; set; }

        public bool Alarm { get; set; }

        public bool Podsob { get; set; }

        public bool Garage { get; set; }

        public bool EuroWindow { get; set; }

        public bool HotWater { get; set; }

        public bool Phone { get; set; }

        public bool Elevator { get; set; }

        public bool CargoElevator { get; set; }

        public bool Gas { get; set; }

        public bool Basement { get; set; }

        public bool MetalDoor { get; set; }

        public bool Warming { get; set; }

        public bool CabelRoom { get; set; }

        public bool FirePlace { get; set; }

        public bool Parking { get; set; }

        public bool Intercom { get; set; }

        public bool Security { get; set; }

        public bool Technics { get; set; }

        public bool DressRoom { get; set; }

        public bool Adopted { get; set; }

        public bool Wifi { get; set; }

        public bool BedSheets { get; set; }

        public bool Shampoo { get; set; }

        public bool Window { get; set; }

        public bool SeparateBathroom { get; set; }

        public bool HairDryer { get; set; }

        public bool Iron { get; set; }

        public bool IronDesk { get; set; }

        public bool Kettle { get; set; }

        public bool Jakuzi { get; set; }
        public int TotalSquare { get; set; }
        public int LivingSquare { get; set; }
        public int KitchenSquare { get; set; }

        public bool OrthopedicBed { get; set; }
        public bool Boiler { get; set; }
        public bool Camera { get; set; }
        public bool ShowerCabin { get; set; }
        public bool Fan { get; set; }
        public bool FencedArea { get; set; }
        public bool WarmFloor { get; set; }
        public bool Sauna { get; set; }
        public bool DishWasher { get; set; }

        public BuildingType BuildingTypeNew { get; set; }
    }
}
