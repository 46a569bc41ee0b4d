/*
 * Carries one polygon, a list of polygons, or just a reset flag, depending on which constructor is
 * used.
 */
using System.Collections.Generic;
using ZenreMex.Entities;
using Bravetec.Common.Core.Entities;

namespace ZenreMex.Messages.Map.Filter
{
    public class SavedPolygonMessage : MessageBase
    {
        public const string MessageKey = nameof(SavedPolygonMessage);

        public List<SqlItePosition> Polygon { get; set; }
        public List<List<SqlItePosition>> Polygons { get; set; }
        /// <summary>
        /// No constructor sets MetroPolygons, so it is null unless assigned directly.
        /// </summary>
        public Dictionary<Metro, List<SqlItePosition>> MetroPolygons { get; set; }

        public bool Reset { get; set; }

        public SavedPolygonMessage(bool reset)
        {
            Reset = reset;
        }

        /// <summary>
        /// An empty list sets Reset to true, while a null list leaves it false.
        /// </summary>
        public SavedPolygonMessage(List<SqlItePosition> polygon)
        {
            Polygon = polygon;
            Reset = polygon != null && polygon.Count == 0;
        }
        
        /// <summary>
        /// The same rule applies to the list of polygons: a Count of zero means Reset.
        /// </summary>
        public SavedPolygonMessage(List<List<SqlItePosition>> polygons)
        {
            Polygons = polygons;
            Reset = polygons != null && polygons.Count == 0;
        }
    }
}
