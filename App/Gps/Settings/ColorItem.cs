namespace App.Gps.Settings
{
    /// <summary>
    /// One row of the tab lists: a title with its value, or a section header.
    /// </summary>
    public class ColorItem
    {
        public string Title;
        public string Value;
        public bool IsHeader;
    }

    public class InfoItem : ColorItem
    {
    }
}
