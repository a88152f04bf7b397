namespace Zenith_Manager_Android
{
    /// <summary>
    /// The character that separates the fields of a displayed row (name, value, units).
    /// </summary>
    public static class CommandControl
    {
        public const char CONTROL_CHAR = '\t';
    }
}
