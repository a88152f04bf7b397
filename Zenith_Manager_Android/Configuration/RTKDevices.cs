using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.Configuration
{
    /// <summary>
    /// Other name of the RTK device kinds, as the parameters page compares them.
    /// </summary>
    public static class RTKDevices
    {
        public const RTKDevice NoRTK = RTKDevice.rtkNone;
    }
}
