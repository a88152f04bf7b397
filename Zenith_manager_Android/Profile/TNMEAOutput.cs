/*
 * Holds one NMEA output configuration: a port, a baud rate, one short value per sentence type and
 * the NMEA version, all serializable through Java object streams. Both constructors apply
 * SetDefaults. readObject then overwrites every field from the stream, in the order writeObject
 * wrote them.
 */
using System;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Java.IO;
using Java.Interop;

namespace Zenith_manager_Android.Profile
{
    public class TNMEAOutput : Java.Lang.Object, ISerializable
    {
        public short Port;
        public int BaudRate;
        public short GGA;
        public short GLL;
        public short GSA;
        public short GSV;
        public short GST;
        public short RMC;
        public short ZDA;
        public short VTG;
        public NMEAVersion NMEAVersion;


        public TNMEAOutput() : base()
        {
            SetDefaults();
        }

        public TNMEAOutput(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            SetDefaults();
        }

        /// <summary>
        /// The defaults are 115200 baud on port 0, GLL at 0, GSA and GSV at 5000, the other five
        /// sentence types at 1000, and the standard NMEA version.
        /// </summary>
        private void SetDefaults()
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
            NMEAVersion = NMEAVersion.NMEAStandard;
        }


        [Export("readObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void readObject(ObjectInputStream stream)
        {
            stream.DefaultReadObject();
            this.Port = stream.ReadShort();
            // BaudRate is the only four-byte int in the record and every other field is a short,
            // so reading it with ReadShort would shift every later value.
            this.BaudRate = stream.ReadInt();
            this.GGA = stream.ReadShort();
            this.GLL = stream.ReadShort();
            this.GSA = stream.ReadShort();
            this.GSV = stream.ReadShort();
            this.GST = stream.ReadShort();
            this.RMC = stream.ReadShort();
            this.ZDA = stream.ReadShort();
            this.VTG = stream.ReadShort();
            this.NMEAVersion = (NMEAVersion)stream.ReadShort();
        }

        [Export("writeObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void writeObject(ObjectOutputStream stream)
        {
            stream.DefaultWriteObject();
            stream.WriteShort(this.Port);
            stream.WriteInt(this.BaudRate);
            stream.WriteShort(this.GGA);
            stream.WriteShort(this.GLL);
            stream.WriteShort(this.GSA);
            stream.WriteShort(this.GSV);
            stream.WriteShort(this.GST);
            stream.WriteShort(this.RMC);
            stream.WriteShort(this.ZDA);
            stream.WriteShort(this.VTG);
            // The version enum is narrowed to a short here and cast back in readObject without
            // checking that it names a defined member.
            stream.WriteShort((short)this.NMEAVersion);
        }
    }
}
