/*
 * Describes one mountpoint with five text fields and makes it Java-serializable. The constructors
 * start every field as an empty string through Reset. Assign overwrites all five fields from
 * another instance. The exported hooks write and read the same five strings after the default
 * field data, in the same order.
 */
using Android.Runtime;
using Java.IO;
using Java.Interop;
using MIRITIA.Core;

namespace Zenith_manager_Android.Profile
{
    public class Mountpoint : Java.Lang.Object, ISerializable
    {
        public string Name;
        public string DataFormat;
        public string NavSystem;
        public string Carrier;
        public string Solution;

        // Methods
        
        public Mountpoint() : base()
        {
            Reset();
        }

        public Mountpoint(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();
        }

        [Export("readObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void readObject(ObjectInputStream stream)
        {
            // The default data must be read first, and the five ReadUTF calls must follow
            // writeObject's order exactly, or values land in the wrong fields.
            stream.DefaultReadObject();
            
            Name = stream.ReadUTF();
            DataFormat = stream.ReadUTF();
            NavSystem = stream.ReadUTF();
            Carrier = stream.ReadUTF();
            Solution = stream.ReadUTF();
            
        }

        [Export("writeObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void writeObject(ObjectOutputStream stream)
        {
            stream.DefaultWriteObject();
            
            // WriteUTF stores a two-byte length prefix followed by modified UTF-8, so a string
            // whose encoding exceeds 65535 bytes makes the write fail.
            stream.WriteUTF(Name);
            stream.WriteUTF(DataFormat);
            stream.WriteUTF(NavSystem);
            stream.WriteUTF(Carrier);
            stream.WriteUTF(Solution);
            
        }

        public void Reset()
        {
            this.Name = "";
            this.DataFormat = "";
            this.NavSystem = "";
            this.Carrier = "";
            this.Solution = "";
        }

        public void Assign(Mountpoint mp)
        {
            this.Name = mp.Name;
            this.DataFormat = mp.DataFormat;
            this.NavSystem = mp.NavSystem;
            this.Carrier = mp.Carrier;
            this.Solution = mp.Solution;
        }
    }
}
