/*
 * Maps a metro line value to a fixed table of two-column coordinate rows, shaped as a polygon.
 * Each table runs out along a route and then back over the same points in reverse, so it encloses
 * almost no area. The tables are static read-only fields shared by every caller.
 */
using Bravetec.Common.Core.Entities;
namespace Bravetec.Common.Core.Data
{
    public class MetroData
    {
        /// <summary>
        /// Returns the matching static field itself rather than a copy, so any element a caller
        /// writes is seen by every later caller for that line.
        /// </summary>
        public static double[,] GetPolygonForMetroLine(Metro line)
        {
            switch (line)
            {
                case Metro.BlueLine:
                    return BlueLine;
                case Metro.RedLine:
                    return RedLine;
                case Metro.GreenLine:
                    return GreenLine;
            }

            // Any enum value not handled above gets an empty 0-by-0 array instead of null, so
            // callers can read its lengths without a null check.
            return new double[0, 0];
        }

        /// <summary>
        /// Holds 27 rows: the first 14 run out to the end point, and the other 13 retrace them in
        /// reverse with the second value raised by 0.000001, e.g. {53.906228, 27.453972} comes back
        /// as {53.906228, 27.453973}.
        /// </summary>
        static readonly double[,] RedLine = new double[,] {
            { 53.862084, 27.674124 },
            { 53.868878, 27.649356 },
            { 53.875609, 27.629535 },
            { 53.889468, 27.614752 },
            { 53.8896, 27.585407 },
            { 53.893737, 27.570995 },
            { 53.90097, 27.562085 },
            { 53.905927, 27.554206 },
            { 53.905183, 27.539162 },
            { 53.906781, 27.522707 },
            { 53.909625, 27.497486 },
            { 53.908504, 27.480976 },
            { 53.906228, 27.453972 },
            { 53.906863, 27.437777 },
            { 53.906228, 27.453973 },
            { 53.908504, 27.480977 },
            { 53.909625, 27.497487 },
            { 53.906781, 27.522708 },
            { 53.905183, 27.539163 },
            { 53.905927, 27.554207 },
            { 53.90097, 27.562086 },
            { 53.893737, 27.570996 },
            { 53.8896, 27.585408 },
            { 53.889468, 27.614753 },
            { 53.875609, 27.629536 },
            { 53.868878, 27.649357 },
            { 53.862084, 27.674125 },
        };

        /// <summary>
        /// Holds 29 rows: 15 outward, then 14 returning rows with the second value raised by
        /// 0.000001.
        /// </summary>
        static readonly double[,] BlueLine = new double[,] {
            { 53.849829, 27.474829 },
            { 53.864811, 27.486387 },
            { 53.876772, 27.496884 },
            { 53.886531, 27.514123 },
            { 53.885973, 27.540783 },
            { 53.892861, 27.547889 },
            { 53.902104, 27.562258 },
            { 53.909535, 27.576337 },
            { 53.915864, 27.584155 },
            { 53.921596, 27.598989 },
            { 53.924132, 27.613375 },
            { 53.92794, 27.627623 },
            { 53.934448, 27.651337 },
            { 53.938969, 27.667273 },
            { 53.945369, 27.687855 },
            { 53.938969, 27.667274 },
            { 53.934448, 27.651338 },
            { 53.92794, 27.627624 },
            { 53.924132, 27.613376 },
            { 53.921596, 27.59899 },
            { 53.915864, 27.584156 },
            { 53.909535, 27.576338 },
            { 53.902104, 27.562259 },
            { 53.892861, 27.54789 },
            { 53.885973, 27.540784 },
            { 53.886531, 27.514124 },
            { 53.876772, 27.496885 },
            { 53.864811, 27.486388 },
            { 53.849829, 27.47483 },
        };

        /// <summary>
        /// Holds 7 rows: 4 outward, then 3 returning rows offset the same way.
        /// </summary>
        static readonly double[,] GreenLine = new double[,] {
            { 53.877102, 27.549578 },
            { 53.890259, 27.5459 },
            { 53.896519, 27.537802 },
            { 53.904267, 27.539956 },
            { 53.896519, 27.537803 },
            { 53.890259, 27.545901 },
            { 53.877102, 27.549579 },
        };
    }
}
