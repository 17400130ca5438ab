namespace SellaLor.Services
{
    // implemented by the Android head
    public interface IDeviceInfo
    {
        string GetIdentifier();
        /// <summary>
        /// Both permission calls take the same index, and the bool is the outcome the platform
        /// reports.
        /// </summary>
        bool CheckAndroidPermission(int permissionIndex);
        bool RequestAndroidPermission(int permissionIndex);
    }
}
