namespace MIRITIA.Communication
{
    /// <summary>
    /// Kind of communication port
    /// </summary>
    public enum PortType : int
    {
        /// <summary>
        /// Values are fixed integers; keep them unchanged if they are stored or exchanged as
        /// numbers.
        /// </summary>
        None = 0,
        Serial = 1,
        BlueTooth = 2,
        GPSHardware = 3,
        Compass = 4,
        File = 5,
        BlueToothLE = 6,
        Usb_Serial = 7,
        Usb_Bluetooth = 8,
    }
}
