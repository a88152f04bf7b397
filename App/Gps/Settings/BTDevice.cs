namespace App.Gps.Settings
{
    /// <summary>
    /// A Bluetooth receiver as the saved list keeps it (name, PIN, instrument id, address, paired).
    /// The scan screen, the list screen and MainActivity read the same values under other names,
    /// which point at these.
    /// </summary>
    public class BTDevice
    {
        public string DeviceName = "";
        public string BTPIN = "";
        public string IDInstrument = "";
        public string MACAddress = "";
        public bool Paired;
        public bool FromQRCode;
        public bool IsBtle;
        public string Addr = "";

        public string Name
        {
            get { return DeviceName; }
            set { DeviceName = value; }
        }

        public string BTAddress
        {
            get { return MACAddress; }
            set { MACAddress = value; }
        }

        public string Mac
        {
            get { return MACAddress; }
            set { MACAddress = value; }
        }

        public string cc8b536d14001854a910605c485b0d1af
        {
            get { return DeviceName; }
            set { DeviceName = value; }
        }

        public string c4c11b233a6b8db0c6ac4d8b0099b8046
        {
            get { return MACAddress; }
            set { MACAddress = value; }
        }

        public string ce575dcd0929c4e4bcf346ed80225dd4f
        {
            get { return BTPIN; }
            set { BTPIN = value; }
        }

        public bool cfb0e408482e3d2c140f0dc716b694744
        {
            get { return FromQRCode; }
            set { FromQRCode = value; }
        }
    }
}
