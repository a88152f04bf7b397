/*
 * Holds the settings for NMEA sentence output: a port index, a baud rate and one output interval
 * per sentence type, in a Java-serializable object. Both constructors load the same defaults
 * through Reset. The exported writeObject and readObject pair store the fields as a fixed sequence
 * of primitives after the default field data, so the two methods must stay in step.
 */
using MIRITIA.Communication.Android;
using MIRITIA.Core;
using Android.Runtime;
using Java.Lang;
using System;
using Java.IO;

namespace MIRITIA.Instruments.GPS
{
    public class TNMEAOutput : Java.Lang.Object, Java.IO.ISerializable
    {
        public Int16 Port;			// 0 - 2
        public Int32 BaudRate;		// 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800
        public Int16 GGA;			// in msecs, 0 = off
        public Int16 GLL;			// in msecs, 0 = off
        public Int16 GSA;			// in msecs, 0 = off
        public Int16 GSV;			// in msecs, 0 = off
        public Int16 GST;			// in msecs, 0 = off
        public Int16 RMC;			// in msecs, 0 = off
        public Int16 ZDA;			// in msecs, 0 = off
        public Int16 VTG;			// in msecs, 0 = off

        /// <summary>
        /// Loads the defaults from Reset, so a new object is usable without setting every field.
        /// </summary>
        public TNMEAOutput()
        {
            Reset();
        }

        /// <summary>
        /// Used when the Android runtime wraps an existing Java instance. Reset runs here too, so
        /// fields hold defaults until readObject overwrites them.
        /// </summary>
        public TNMEAOutput(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();

        }
        /// <summary>
        /// With these values a new object has seven of the eight sentence types switched on; only
        /// GLL, at 0, is off.
        /// </summary>
        private void Reset()
        {
            Port = 0;
            BaudRate = 115200;
            GGA = 1000;
            GLL = 0;
            GSA = 5000;
            GSV = 5000;
            GST = 1000;
            RMC = 1000;
            ZDA = 1000;
            VTG = 1000;
        }

        #region Java Serializable
        /// <summary>
        /// Hooked into Java deserialization as readObject. The default data is read first, then
        /// Port as a short, BaudRate as an int and the eight intervals as shorts from GGA to VTG.
        /// Changing the order or a type here or in writeObject shifts every later field.
        /// </summary>
        [Java.Interop.Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException),
            typeof(Java.Lang.ClassNotFoundException)})]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {
            source.DefaultReadObject();
            Port = source.ReadShort();
            BaudRate = source.ReadInt();
            GGA = source.ReadShort();
            GLL = source.ReadShort();
            GSA = source.ReadShort();
            GSV = source.ReadShort();
            GST = source.ReadShort();
            RMC = source.ReadShort();
            ZDA = source.ReadShort();
            VTG = source.ReadShort();
        }

        /// <summary>
        /// Mirror of readObject: 2 + 4 + 8 × 2 = 22 bytes of primitive data follow the default
        /// field data.
        /// </summary>
        [Java.Interop.Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException),
            typeof(Java.Lang.ClassNotFoundException)})]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {
            destination.DefaultWriteObject();
            destination.WriteShort(Port);
            destination.WriteInt(BaudRate);
            destination.WriteShort(GGA);
            destination.WriteShort(GLL);
            destination.WriteShort(GSA);
            destination.WriteShort(GSV);
            destination.WriteShort(GST);
            destination.WriteShort(RMC);
            destination.WriteShort(ZDA);
            destination.WriteShort(VTG);
        }
        #endregion
    }
}
