namespace App.Gps.Settings
{
    /// <summary>
    /// The program's hidden literals, read by index. The table itself is not part of this build:
    /// each index gives its own placeholder "#" + six hex digits, so one index always gives one
    /// string (a key written and read under one index still meets).
    /// </summary>
    public static class ResourceStrings
    {
        public static string ReadPrefixedString(int index)
        {
            return "#" + index.ToString("X6");
        }
    }
}
