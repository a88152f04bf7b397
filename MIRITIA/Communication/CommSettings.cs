/*
 * Holds the settings for one connection: the port type, the serial line parameters, the Bluetooth
 * device, its address and PIN, a simulator file, a channel and an authentication flag. As a Java
 * object that implements Serializable, it is saved through exported readObject and writeObject
 * methods, which write every field in a fixed order after the default data. The parameterless and
 * JNI constructors both reset all fields to empty strings, zeros and PortType.None. The
 * parameterized constructor stores its arguments as given, with Channel 0 and Authentication
 * false.
 */
using Android.Content;
using Java.Interop;
using Java.IO;

namespace MIRITIA.Communication
{
    public class CommSettings : Java.Lang.Object, ISerializable
    {
        public PortType PortType;
        public string COMPort;
        public string BTDevice;
        public int BaudRate;
        public short Parity;
        public short DataBits;
        public short StopBits;
        public string BTAddress;
        public string BTPIN;
        public string FileSimulator;
        public int Channel;
        public bool Authentication;

        /// <summary>
        /// Class constructor
        /// </summary>
        public CommSettings()
        {
            Reset();
        }

        /// <summary>
        /// Used when the runtime creates a managed peer for an existing Java instance; Reset sets
        /// the strings to empty rather than leaving them null.
        /// </summary>
        public CommSettings(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            Reset();
        }

        /// <summary>
        /// Class constructor parameterized
        /// </summary>
        public CommSettings(PortType type, string sPort, string sBTDevice, string sBTAddress, string sBTPIN, int iBaud, short iParity, short iData, short iStop, string sFileSimulation)
        {
            this.PortType = type;
            this.COMPort = sPort;
            this.BTDevice = sBTDevice;
            this.BaudRate = iBaud;
            this.Parity = iParity;
            this.DataBits = iData;
            this.StopBits = iStop;
            this.BTAddress = sBTAddress;
            this.BTPIN = sBTPIN;
            this.FileSimulator = sFileSimulation;
            this.Channel = 0;
            this.Authentication = false;
        }

        /// <summary>
        /// Reset values
        /// </summary>
        private void Reset()
        {
            this.PortType = PortType.None;
            this.COMPort = "";
            this.BTDevice = "";
            this.BaudRate = 0;
            this.Parity = 0;
            this.DataBits = 0;
            this.StopBits = 0;
            this.BTAddress = "";
            this.BTPIN = "";
            this.FileSimulator = "";
            this.Channel = 0;
            this.Authentication = false;
        }

        /// <summary>
        /// Return a copy of the variable
        /// </summary>
        public CommSettings Clone()
        {
            return new CommSettings()
            {
                PortType = this.PortType,
                BaudRate = this.BaudRate,
                BTAddress = this.BTAddress,
                BTDevice = this.BTDevice,
                BTPIN = this.BTPIN,
                COMPort = this.COMPort,
                DataBits = this.DataBits,
                Parity = this.Parity,
                StopBits = this.StopBits,
                FileSimulator = this.FileSimulator,
                Channel = this.Channel,
                Authentication = this.Authentication
            };
        }

        /// <summary>
        /// Example: BTDevice "Reader1" gives "BT: Reader1", and an empty BTDevice gives "".
        /// </summary>
        public string CommSettingsAsString()
        {
            return (this.BTDevice.Length > 0) ? "BT: " + this.BTDevice : "";
        }

        /// <summary>
        /// Java serialization finds this private method by the name readObject; the reads must
        /// mirror WriteObjectDummy type for type and in the same order, or later fields are read
        /// from the wrong bytes.
        /// </summary>
        [Export("readObject", Throws = new [] {typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException)})]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {
            source.DefaultReadObject();

            this.PortType = (PortType)source.ReadShort();
            this.BaudRate = source.ReadInt();
            this.BTAddress = source.ReadUTF();
            this.BTDevice = source.ReadUTF();
            this.BTPIN = source.ReadUTF();
            this.COMPort = source.ReadUTF();
            this.DataBits = source.ReadShort();
            this.Parity = source.ReadShort();
            this.StopBits = source.ReadShort();
            this.FileSimulator = source.ReadUTF();
            this.Channel = source.ReadShort();
            this.Authentication = source.ReadBoolean();
        }

        [Export("writeObject", Throws = new [] {typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException)})]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {
            destination.DefaultWriteObject();

            // PortType and Channel go out as shorts, so only their low 16 bits survive; a Channel
            // of 70000, for example, reads back as 4464.
            destination.WriteShort((int)this.PortType);
            destination.WriteInt(this.BaudRate);
            // WriteUTF rejects a string whose encoded form exceeds 65535 bytes, which bounds each
            // of the five string fields.
            destination.WriteUTF(this.BTAddress);
            destination.WriteUTF(this.BTDevice);
            destination.WriteUTF(this.BTPIN);
            destination.WriteUTF(this.COMPort);
            destination.WriteShort(this.DataBits);
            destination.WriteShort(this.Parity);
            destination.WriteShort(this.StopBits);
            destination.WriteUTF(this.FileSimulator);
            destination.WriteShort(this.Channel);
            destination.WriteBoolean(this.Authentication);
        }
    }
}
