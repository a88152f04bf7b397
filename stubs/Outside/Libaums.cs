// Stand-in for the libaums USB mass storage library (Com.Github.Mjdev.Libaums): a FAT volume kept in a host folder, called members only.
using System.Collections.Generic;
using Android.Content;
using Android.Hardware.Usb;
using Com.Github.Mjdev.Libaums.FS;
using Com.Github.Mjdev.Libaums.FS.Fat32;
using Com.Github.Mjdev.Libaums.Partition;

namespace Com.Github.Mjdev.Libaums
{
    public partial class UsbMassStorageDevice
    {
        bool initialized;
        readonly List<Partition.Partition> partitions = new List<Partition.Partition>();

        UsbMassStorageDevice(UsbDevice device) { UsbDevice = device; }

        public UsbDevice UsbDevice { get; private set; }

        /// <summary>The attached USB devices that hold a storage folder.</summary>
        public static UsbMassStorageDevice[] GetMassStorageDevices(Context context)
        {
            var list = new List<UsbMassStorageDevice>();
            foreach (var d in UsbManager.Instance.DeviceList.Values)
                if (d.StorageFolder != null) list.Add(new UsbMassStorageDevice(d));
            return list.ToArray();
        }

        public void Init()
        {
            if (!UsbManager.Instance.HasPermission(UsbDevice))
                throw new Java.Lang.IllegalStateException("Missing permission to access usb device: " + UsbDevice.DeviceName);
            if (initialized) return;
            System.IO.Directory.CreateDirectory(UsbDevice.StorageFolder);
            partitions.Add(new Partition.Partition(new FatFileSystem(UsbDevice.StorageFolder)));
            initialized = true;
        }

        public IList<Partition.Partition> Partitions { get { return partitions; } }

        public void Close()
        {
            partitions.Clear();
            initialized = false;
        }
    }
}

namespace Com.Github.Mjdev.Libaums.Partition
{
    public partial class Partition
    {
        public Partition(IFileSystem fileSystem) { FileSystem = fileSystem; }
        public IFileSystem FileSystem { get; private set; }
    }
}

namespace Com.Github.Mjdev.Libaums.FS
{
    public partial interface IUsbFile
    {
        string Name { get; }
        bool IsDirectory { get; }
    }

    public partial interface IFileSystem
    {
        IUsbFile RootDirectory { get; }
    }

    public static partial class UsbFileStreamFactory
    {
        public static Java.IO.OutputStream CreateBufferedOutputStream(IUsbFile file, IFileSystem fs)
        {
            return new Java.IO.FileOutputStream(((FatFile)file).FullPath);
        }
    }
}

namespace Com.Github.Mjdev.Libaums.FS.Fat32
{
    partial class FatFileSystem : IFileSystem
    {
        readonly FatDirectory root;
        public FatFileSystem(string folder) { root = new FatDirectory(folder); }
        public IUsbFile RootDirectory { get { return root; } }
    }

    public partial class FatDirectory : IUsbFile
    {
        internal FatDirectory(string path) { FullPath = path; }

        internal string FullPath { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(FullPath); } }
        public bool IsDirectory { get { return true; } }

        /// <summary>The entry of that name in this directory, or null.</summary>
        public IUsbFile Search(string name)
        {
            string p = System.IO.Path.Combine(FullPath, name);
            if (System.IO.Directory.Exists(p)) return new FatDirectory(p);
            if (System.IO.File.Exists(p)) return new FatFile(p);
            return null;
        }

        public IUsbFile CreateDirectory(string name)
        {
            string p = System.IO.Path.Combine(FullPath, name);
            if (System.IO.File.Exists(p) || System.IO.Directory.Exists(p)) throw new Java.IO.IOException("Item already exists!");
            System.IO.Directory.CreateDirectory(p);
            return new FatDirectory(p);
        }

        public IUsbFile CreateFile(string name)
        {
            string p = System.IO.Path.Combine(FullPath, name);
            if (System.IO.File.Exists(p) || System.IO.Directory.Exists(p)) throw new Java.IO.IOException("Item already exists!");
            System.IO.File.WriteAllBytes(p, new byte[0]);
            return new FatFile(p);
        }
    }

    public partial class FatFile : IUsbFile
    {
        internal FatFile(string path) { FullPath = path; }

        internal string FullPath { get; private set; }
        public string Name { get { return System.IO.Path.GetFileName(FullPath); } }
        public bool IsDirectory { get { return false; } }

        public long Length
        {
            get { return new System.IO.FileInfo(FullPath).Length; }
            set { using (var f = System.IO.File.Open(FullPath, System.IO.FileMode.Open)) f.SetLength(value); }
        }

        public void Delete() { System.IO.File.Delete(FullPath); }
        public void Close() { }
    }
}
