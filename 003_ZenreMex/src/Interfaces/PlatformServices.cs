namespace ZenreMex.Interfaces
{
    /// <summary>
    /// Build and device facts from the platform head.
    /// </summary>
    public interface IAppVersionAndBuild
    {
        int GetBuildNumber();
        string GetOsVersion();
        string DeviceModel();
    }

    /// <summary>
    /// The platform's toast.
    /// </summary>
    public interface IToast
    {
        void ShortAlert(string message);
        void LongAlert(string message, bool centerScreenStyle);
    }

    /// <summary>
    /// The platform's notifications; CancelNotify("") clears them all.
    /// </summary>
    public interface INotificator
    {
        void CancelNotify(string id);
    }
}
