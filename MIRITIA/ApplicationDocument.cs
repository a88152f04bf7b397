namespace MIRITIA
{
    /// <summary>
    /// Folders of the application's documents, under the app's personal folder.
    /// </summary>
    public static class ApplicationDocument
    {
        public const string APP_DATA_SETTINGS = "Settings";
    }
}
