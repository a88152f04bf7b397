/*
 * Keeps the settings for one NTRIP server connection: name, address, port, credentials, network
 * mode, three short options and a service provider. Construction runs Reset, which empties the
 * strings, zeroes the shorts and selects NetworkMode.NTRIP. Assign copies all ten fields from
 * another instance. The exported readObject and writeObject hooks stream the same ten values in
 * one shared order, writing the strings with UTF and the other values as shorts.
 */
using Android.Runtime;
using Java.IO;
using Java.Interop;
using MIRITIA.Core;

namespace Zenith_manager_Android.Profile
{
    public class NTRIPServer : Java.Lang.Object, ISerializable
    {
        public string Name;
        public string IP;
        /// <summary>
        /// Port is kept as text, not as a number, and is serialized with WriteUTF like the other
        /// strings.
        /// </summary>
        public string Port;
        public string UserID;
        public string Password;
        public NetworkMode NetworkMode;
        public short Protocol;
        public short Speed;
        public short Connection;
        public string ServiceProvider;

        public NTRIPServer() : base()
        {
            Reset();
        }

        public NTRIPServer(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();
        }
        
        public void Reset()
        {
            Name = "";
            IP = "";
            Port = "";
            UserID = "";
            Password = "";
            NetworkMode = NetworkMode.NTRIP;
            Protocol = 0;
            Speed = 0;
            Connection = 0;
            ServiceProvider = "";
        }

        public void Assign(NTRIPServer srv)
        {
            this.Name = srv.Name;
            this.IP = srv.IP;
            this.Port = srv.Port;
            this.UserID = srv.UserID;
            this.Password = srv.Password;
            this.NetworkMode = srv.NetworkMode;
            this.Protocol = srv.Protocol;
            this.Speed = srv.Speed;
            this.Connection = srv.Connection;
            this.ServiceProvider = srv.ServiceProvider;
        }
        [Export("readObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void readObject(ObjectInputStream stream)
        {
            stream.DefaultReadObject();
            
            Name = stream.ReadUTF();
            IP = stream.ReadUTF();
            Port = stream.ReadUTF();
            UserID = stream.ReadUTF();
            Password = stream.ReadUTF();
            // The short is cast straight to the enum with no range check, so a value with no
            // matching member is kept as an undefined NetworkMode.
            NetworkMode = (NetworkMode)stream.ReadShort();
            Protocol = stream.ReadShort();
            Speed = stream.ReadShort();
            Connection = stream.ReadShort();
            ServiceProvider = stream.ReadUTF();
            
        }

        [Export("writeObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void writeObject(ObjectOutputStream stream)
        {
            stream.DefaultWriteObject();
            
            stream.WriteUTF(Name);
            stream.WriteUTF(IP);
            stream.WriteUTF(Port);
            stream.WriteUTF(UserID);
            stream.WriteUTF(Password);
            // The enum is written as a two-byte short, so its underlying values must lie between
            // -32768 and 32767 to survive the round trip.
            stream.WriteShort((short)NetworkMode);
            stream.WriteShort(Protocol);
            stream.WriteShort(Speed);
            stream.WriteShort(Connection);
            stream.WriteUTF(ServiceProvider);
            
        }

    }
}
