namespace Zenith_Manager_Android.Core
{
    /// <summary>
    /// The long-range Bluetooth reader that sits in the handheld's expansion slot and answers on a
    /// serial port of its own.
    /// </summary>
    public static class LRSlotReader
    {
        public const string PORT_NAME = "/dev/ttyS1";
    }
}
