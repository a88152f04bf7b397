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
        // TCP/IP link to a receiver (no port class handles it yet).
        ptALRINOR_TCP = 9,

        // Other names the parts use for the same ports; aliases keep the stored numbers.
        PortNone = None,
        PORT_TYPE_UNKNOWN = None,
        PortBT = BlueTooth,
        PORT_TYPE_BLUETOOTH = BlueTooth,
        ptGPS = GPSHardware,
        PORT_TYPE_GPS = GPSHardware,
        PORT_TYPE_COMPASS = Compass,
        PORT_TYPE_FILE = File,
        PORT_TYPE_MIRITIA = Serial,
        Internal = Serial,
        PORT_TYPE_USB = Usb_Serial,
        PORT_TYPE_USB_OTGTOPCONHIPER = Usb_Bluetooth,
    }
}
