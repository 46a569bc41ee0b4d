// Stand-in for Plugin.DeviceInfo (not served by the registry): GenerateAppId answers one id per
// data folder (Plugin.Settings' CrossSettings.DataFolder), made once and kept in the file app-id.
using System;
using System.IO;
using Plugin.Settings;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string GenerateAppId()
        {
            lock (this)
            {
                var path = Path.Combine(CrossSettings.DataFolder, "app-id");
                if (File.Exists(path))
                {
                    var stored = File.ReadAllText(path).Trim();
                    if (stored.Length > 0)
                    {
                        return stored;
                    }
                }
                var id = Guid.NewGuid().ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, id);
                return id;
            }
        }
    }
}
