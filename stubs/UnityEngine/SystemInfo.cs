// Stand-in for the Unity engine: SystemInfo.
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        internal static string HostDeviceModel = "PC";

        public static string deviceModel { get { return HostDeviceModel; } }
    }
}
