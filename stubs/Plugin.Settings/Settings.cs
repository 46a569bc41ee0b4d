// Stand-in for Plugin.Settings (not served by the registry): typed values kept in a JSON file
// (settings.json) in the program's data folder, so they outlive a restart. CrossSettings.DataFolder
// is the one place that names that folder for all the stand-ins.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only bool, int, string and DateTime values are offered, with no Remove, Clear or Contains
    /// and no fileName argument, all of which Plugin.Settings has.
    /// </summary>
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly object Gate = new object();
        static string _dataFolder;
        static JsonSettings _current;

        /// <summary>
        /// The program's data folder: the value set here, else the ZENREMEX_DATA environment
        /// variable, else LocalApplicationData/ZenreMex.
        /// </summary>
        public static string DataFolder
        {
            get => _dataFolder ?? DefaultDataFolder();
            set => _dataFolder = value;
        }

        /// <summary>
        /// The store of the current data folder; a new folder gets its own store.
        /// </summary>
        public static ISettings Current
        {
            // The real plugin keeps one store for the whole process in the platform's preferences.
            // Here a change of DataFolder rebuilds the store from that folder's settings.json.
            get
            {
                lock (Gate)
                {
                    var path = Path.Combine(DataFolder, "settings.json");
                    if (_current == null || _current.Path != path)
                    {
                        _current = new JsonSettings(path);
                    }
                    return _current;
                }
            }
        }

        /// <summary>
        /// The default data folder, by the rule DataFolder describes.
        /// </summary>
        public static string DefaultDataFolder()
        {
            var fromEnvironment = Environment.GetEnvironmentVariable("ZENREMEX_DATA");
            return string.IsNullOrEmpty(fromEnvironment)
                ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenreMex")
                : fromEnvironment;
        }
    }

    class JsonSettings : ISettings
    {
        readonly JObject _values;

        public JsonSettings(string path)
        {
            Path = path;
            _values = File.Exists(path)
                ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JObject()
                : new JObject();
        }

        public string Path { get; }

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            var text = Get<string>(key, null);
            return text == null ? defaultValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o"));

        T Get<T>(string key, T defaultValue)
        {
            lock (_values)
            {
                var token = _values[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        /// <summary>
        /// Each change writes the whole file again through settings.json.tmp, which platform
        /// preferences do not need.
        /// </summary>
        bool Set(string key, object value)
        {
            lock (_values)
            {
                _values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                var temporary = Path + ".tmp";
                File.WriteAllText(temporary, _values.ToString());
                if (File.Exists(Path))
                {
                    File.Replace(temporary, Path, null);
                }
                else
                {
                    File.Move(temporary, Path);
                }
            }
            return true;
        }
    }
}
