// Stand-in for Android.Provider.Settings: the system settings screens' intent actions.
namespace Android.Provider
{
    public sealed partial class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public sealed partial class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(Android.Content.ContentResolver resolver, string name) { return name == AndroidId ? "0123456789abcdef" : null; }
        }
    }
}
