using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Bravetec.Common.Core.Entities;
using LiteDB;
using Plugin.Settings;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;

namespace ZenreMex.DataBase
{
    /// <summary>
    /// The app's local database: one LiteDB file (ZenreMex.db) in the data folder that
    /// CrossSettings.DataFolder names, one collection per entity type. A type's key is its Id
    /// property when it has one (flats, VK flats, news), else its SqliteId, which LiteDB fills on
    /// insert. Computed (get-only) properties are not stored.
    /// </summary>
    public class LiteDbEngine
    {
        private static readonly object Gate = new object();
        private static LiteDatabase _database;
        private static string _databasePath;
        private static LiteDbEngine _instance;

        private static List<MetroMinskFilterItem> _metroMinsk;
        private static List<MetroWarsawFilterItem> _metroWarsaw;
        private static List<WallMaterialFilterItem> _wallMaterials;
        private static List<BuildingTypeFilterItem> _buildingTypes;
        private double[,] _polygon;

        /// <summary>
        /// Cleared by callers after they change a saved filter table, so the next read reloads it.
        /// </summary>
        public static bool SavedMetroFilterIsInited { get; set; }
        public static bool SavedWallMaterialFilterIsInited { get; set; }
        public static bool SavedBuildingTypeFilterIsInited { get; set; }
        public bool SavedPolygonIsInited { get; set; }

        private static LiteDatabase Database
        {
            get
            {
                lock (Gate)
                {
                    // A changed data folder (tests point it elsewhere) opens the file there.
                    var path = Path.Combine(CrossSettings.DataFolder, "ZenreMex.db");
                    if (_database == null || _databasePath != path)
                    {
                        Directory.CreateDirectory(CrossSettings.DataFolder);
                        _database?.Dispose();
                        var mapper = new KeyMapper { EmptyStringToNull = false, TrimWhitespace = false };
                        mapper.ResolveMember = (type, member, map) =>
                        {
                            if (member is PropertyInfo property && !property.CanWrite && map.FieldName != "_id")
                                map.FieldName = null;
                        };
                        _database = new LiteDatabase(new ConnectionString { Filename = path }, mapper);
                        _databasePath = path;
                    }
                    return _database;
                }
            }
        }

        /// <summary>
        /// Returns the shared engine; a new one (with empty caches) when forceNew is set or none
        /// exists yet. All engines use the one database file.
        /// </summary>
        public static LiteDbEngine GetInstance(bool forceNew = false)
        {
            lock (Gate)
            {
                if (forceNew || _instance == null) _instance = new LiteDbEngine();
                return _instance;
            }
        }

        private static ILiteCollection<T> Table<T>() => Database.GetCollection<T>();

        /// <summary>
        /// Runs a call on the database under the gate: LiteDB's mapper maps a type on its first use
        /// and fails ("Collection was modified") when another thread uses that map meanwhile, as
        /// the background saves of new flats do.
        /// </summary>
        private static T Locked<T>(Func<T> call)
        {
            lock (Gate) return call();
        }

        private static BsonValue KeyOf<T>(T item) => Database.Mapper.ToDocument(item)["_id"];

        public static Task<IEnumerable<T>> ReadTable<T>()
        {
            return Task.FromResult<IEnumerable<T>>(Locked(() => Table<T>().FindAll().ToList()));
        }

        public Task SaveNewInTable<T>(T item)
        {
            Save(item);
            return Task.CompletedTask;
        }

        public Task SaveChangesInTable<T>(T item)
        {
            Save(item);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates the row with the item's key, or inserts the item when there is none (a new
        /// SqliteId is then set on the item).
        /// </summary>
        private static void Save<T>(T item)
        {
            lock (Gate)
            {
                var table = Table<T>();
                if (!table.Update(item)) table.Insert(item);
            }
        }

        public Task Remove<T>(T item)
        {
            if (item != null) Locked(() => Table<T>().Delete(KeyOf(item)));
            return Task.CompletedTask;
        }

        public Task RemoveMany<T>(IEnumerable<T> items)
        {
            var keys = Locked(() => new BsonArray(items.Where(x => x != null).Select(KeyOf)));
            if (keys.Count > 0) Locked(() => Table<T>().DeleteMany(BsonExpression.Create("$._id IN @0", keys)));
            return Task.CompletedTask;
        }

        public Task<FlatMobile> LookupFlatById(string id) => Task.FromResult(Locked(() => Table<FlatMobile>().FindById(id)));

        public Task<FlatVk> LookupVkFlatById(string id) => Task.FromResult(Locked(() => Table<FlatVk>().FindById(id)));

        public Task<SystemMessage> LookupSystemMessageById(string id) => Task.FromResult(Locked(() => Table<SystemMessage>().FindById(id)));

        /// <summary>
        /// The date index that bulk flat changes drop first and rebuild afterwards.
        /// </summary>
        public void DropIndex<T>() => Table<T>().DropIndex(nameof(FlatMobile.DateParsed));

        public void CreateIndex<T>() => Table<T>().EnsureIndex(nameof(FlatMobile.DateParsed));

        /// <summary>
        /// The saved map polygon as [n,2] rows of latitude and longitude, in point order.
        /// </summary>
        public double[,] GetSavedPolygon()
        {
            if (SavedPolygonIsInited && _polygon != null) return _polygon;

            var points = Locked(() => Table<SqlItePosition>().FindAll().OrderBy(x => x.Number).ToList());
            var polygon = new double[points.Count, 2];
            for (var i = 0; i < points.Count; i++)
            {
                polygon[i, 0] = points[i].Latitude;
                polygon[i, 1] = points[i].Longitude;
            }
            _polygon = polygon;
            SavedPolygonIsInited = true;
            return polygon;
        }

        public Task<Guid> GetMetroItemGuid(Metro value) =>
            Task.FromResult(Locked(() => Table<MetroMinskFilterItem>().FindAll().FirstOrDefault(x => x.EnumValue == value))?.SqliteId ?? Guid.Empty);

        public Task<Guid> GetMetroItemGuid(MetroWarsaw value) =>
            Task.FromResult(Locked(() => Table<MetroWarsawFilterItem>().FindAll().FirstOrDefault(x => x.EnumValue == value))?.SqliteId ?? Guid.Empty);

        /// <summary>
        /// The saved rows are cached until the IsInited flag is cleared or reload is asked.
        /// </summary>
        public static IEnumerable<MetroMinskFilterItem> GetSavedMetroFilterMinsk(bool reload = false)
        {
            LoadMetroFilters(reload);
            return _metroMinsk;
        }

        public static IEnumerable<MetroWarsawFilterItem> GetSavedMetroFilterWarsaw(bool reload = false)
        {
            LoadMetroFilters(reload);
            return _metroWarsaw;
        }

        private static void LoadMetroFilters(bool reload)
        {
            // One flag covers both cities, so both are read together.
            if (!reload && SavedMetroFilterIsInited && _metroMinsk != null && _metroWarsaw != null) return;

            _metroMinsk = Locked(() => Table<MetroMinskFilterItem>().FindAll().ToList());
            _metroWarsaw = Locked(() => Table<MetroWarsawFilterItem>().FindAll().ToList());
            SavedMetroFilterIsInited = true;
        }

        public static IEnumerable<WallMaterialFilterItem> GetSavedWallMaterialFilter(bool reload = false)
        {
            if (reload || !SavedWallMaterialFilterIsInited || _wallMaterials == null)
            {
                _wallMaterials = Locked(() => Table<WallMaterialFilterItem>().FindAll().ToList());
                SavedWallMaterialFilterIsInited = true;
            }
            return _wallMaterials;
        }

        public static IEnumerable<BuildingTypeFilterItem> GetSavedBuildingTypeFilter(bool reload = false)
        {
            if (reload || !SavedBuildingTypeFilterIsInited || _buildingTypes == null)
            {
                _buildingTypes = Locked(() => Table<BuildingTypeFilterItem>().FindAll().ToList());
                SavedBuildingTypeFilterIsInited = true;
            }
            return _buildingTypes;
        }

        /// <summary>
        /// Keys each type by its Id property, or by SqliteId when it has none.
        /// </summary>
        private class KeyMapper : BsonMapper
        {
            protected override MemberInfo GetIdMember(IEnumerable<MemberInfo> members) =>
                members.FirstOrDefault(x => x.Name == "Id") ?? members.FirstOrDefault(x => x.Name == "SqliteId");
        }
    }
}
