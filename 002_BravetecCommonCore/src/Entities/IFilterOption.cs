/*
 * A user's search filter, combining several kinds of constraint. It has min/max bounds for price,
 * square, meter price and year built, and long flag masks for metro, building type and wall
 * material. It also holds district lists, street and area constraints, and yes/no exclusions.
 * Several Ignore… flags sit beside the mask or bound they pair with.
 */
using System;
using System.Collections.Generic;

namespace Bravetec.Common.Core.Entities
{
    public interface IFilterOption
    {
        List<int> Size { get; set; }

        int MinPrice { get; set; }
        int MaxPrice { get; set; }

        int MinSquare { get; set; }
        int MaxSquare { get; set; }

        int Zashkvar { get; set; }

        int Offset { get; set; }
    
        /// <summary>
        /// Both masks are long, the same width as the Int64-based Metro and MetroWarsaw enums, so
        /// every station bit fits.
        /// </summary>
        long MetroMask { get; set; }
        long WarsawMetroMask { get; set; }
        
        long BuildingTypeMask { get; set; }
        bool IgnoreNoBuildingType { get; set; }

        List<MinskDistrict> MinskDistricts { get; set; }
        List<WarsawDistrict> WarsawDistricts { get; set; }
        List<MinskSubDistrict> MinskSubDistricts { get; set; }

        List<string> StreetSearches { get; set; }
        int StreetSearchIndex { get; set; }
        /// <summary>
        /// Area and AreaTransfer both hold pairs of doubles: Area as a two-dimensional array,
        /// AreaTransfer as a list of tuples.
        /// </summary>
        double[,] Area { get; set; }
        List<Tuple<double, double>> AreaTransfer { get; set; }

        bool WithPhotoOnly { get; set; }
        bool IgnoreFirstFloor { get; set; }
        bool IgnoreLastFloor { get; set; }
        bool NoMale { get; set; }
        bool NoFemale { get; set; }
        bool NoFamily { get; set; }
        bool NoAnimals { get; set; }
        bool NoStudents { get; set; }
        bool NoChildren { get; set; }

        long WallMaterialMask { get; set; }
        bool IgnoreNoWallMaterial { get; set; }

        int MinMeterPrice { get; set; }
        int MaxMeterPrice { get; set; }

        bool IgnoreNoSquare { get; set; }

        int MinYearBuilt { get; set; }
        int MaxYearBuilt { get; set; }
        bool IgnoreNoYearBuilt { get; set; }         
    }
}
