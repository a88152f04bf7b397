// Stand-in for Android.Provider.Settings: the system settings screens' intent actions.
namespace Android.Provider
{
    public sealed partial class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
