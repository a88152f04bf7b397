/*
 * Holds one GSM provider's connection settings (name, APN, credentials, PIN, roaming flag) as a
 * Java-serializable object. Both constructors clear every field to empty or false through Reset.
 * Assign copies all six fields from another instance. The exported readObject and writeObject
 * hooks stream the fields in one fixed order, and each hook must mirror the other.
 */
using Android.Runtime;
using Java.IO;
using Java.Interop;
using MIRITIA.Core;

namespace Zenith_manager_Android.Profile
{
    public class GSMProvider : Java.Lang.Object, ISerializable
    {
        public string Name;
        public string APN;
        public string UserID;
        public string Password;
        public string PIN;
        public bool AllowRoaming;

        public GSMProvider() : base()
        {
            Reset();
        }

        /// <summary>
        /// Activation constructor the Xamarin runtime uses to wrap an existing Java instance; Reset
        /// still runs, so no field is left null before readObject fills it.
        /// </summary>
        public GSMProvider(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Reset();
        }
        
        public void Reset()
        {
            Name = "";
            APN = "";
            UserID = "";
            Password = "";
            PIN = "";
            AllowRoaming = false;
        }

        /// <summary>
        /// Copies each field rather than sharing the reference; a null prv throws
        /// NullReferenceException before any field is changed.
        /// </summary>
        public void Assign(GSMProvider prv)
        {
            this.Name = prv.Name;
            this.APN = prv.APN;
            this.UserID = prv.UserID;
            this.Password = prv.Password;
            this.PIN = prv.PIN;
            this.AllowRoaming = prv.AllowRoaming;
        }
        [Export("readObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void readObject(ObjectInputStream stream)
        {
            stream.DefaultReadObject();
            Name = stream.ReadUTF();
            APN = stream.ReadUTF();
            UserID = stream.ReadUTF();
            Password = stream.ReadUTF();
            PIN = stream.ReadUTF();
            AllowRoaming = stream.ReadBoolean();
            
        }

        [Export("writeObject", Throws = new[] { typeof(IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void writeObject(ObjectOutputStream stream)
        {
            stream.DefaultWriteObject();
            stream.WriteUTF(Name);
            stream.WriteUTF(APN);
            stream.WriteUTF(UserID);
            stream.WriteUTF(Password);
            stream.WriteUTF(PIN);
            stream.WriteBoolean(AllowRoaming);
            
        }

    }
}
