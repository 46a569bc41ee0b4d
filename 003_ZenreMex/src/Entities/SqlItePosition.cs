/*
 * Stores a map position as plain latitude and longitude doubles plus a number, and rebuilds a
 * Position from them on each read.
 */
using ZenreMex.Entities.Base;
using LiteDB;
using Xamarin.Forms.GoogleMaps;

namespace ZenreMex.Entities
{
    public class SqlItePosition : SqliteEntity
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// BsonIgnore keeps LiteDB from writing the derived Position, so only the two doubles and
        /// the number are persisted.
        /// </summary>
        [BsonIgnore]
        public Position Position => new Position(Latitude, Longitude);

        public SqlItePosition(Position position, int number)
        {
            Latitude = position.Latitude;
            Longitude = position.Longitude;
            Number = number;
        }

        public SqlItePosition()
        {
        }
    }
}
