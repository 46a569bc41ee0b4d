using Android.OS;
using ZenreMex.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenreMex.Droid.Implementation.AppVersionAndBuild))]

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// The app's build number and the phone's Android version and model.
    /// </summary>
    public class AppVersionAndBuild : IAppVersionAndBuild
    {
        /// <summary>The build number; settings show it as "v 1.&lt;build&gt;".</summary>
        public const int BuildNumber = 1;

        public int GetBuildNumber() => BuildNumber;

        /// <summary>The Android release of the phone's API level, e.g. "10" for API 29.</summary>
        public string GetOsVersion()
        {
            switch (Build.VERSION.SdkInt)
            {
                case BuildVersionCodes.Lollipop:
                    return "5.0";
                case BuildVersionCodes.M:
                    return "6.0";
                case BuildVersionCodes.N:
                    return "7.0";
                case BuildVersionCodes.O:
                    return "8.0";
                case BuildVersionCodes.P:
                    return "9";
                case BuildVersionCodes.Q:
                    return "10";
                case BuildVersionCodes.R:
                    return "11";
                default:
                    return ((int)Build.VERSION.SdkInt).ToString();
            }
        }

        public string DeviceModel() => $"Android API {(int)Build.VERSION.SdkInt}";
    }
}
