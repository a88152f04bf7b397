namespace MIRITIA.Core
{
    /// <summary>
    /// Control characters for instrument protocols and message text, and the shared button words.
    /// </summary>
    public static class Common
    {
        public const string CR = "\r\n";
        public const string CRCR = CR + CR;
        public const char SOH = '\x01';
        public const char STX = '\x02';
        public const char ETX = '\x03';
        public const char EOT = '\x04';
        public const string DC1 = "\x11";
        public const string DC2 = "\x12";

        /// <summary>
        /// Button and title words of the message dialogs, by index: 0 OK, 1 Yes, 2 No, 3 Cancel, 4 Error.
        /// </summary>
        public static string[] strList = null;

        public static void SetStrings()
        {
            if (strList == null)
                strList = new string[] { "OK", "Yes", "No", "Cancel", "Error" };
        }
    }
}
