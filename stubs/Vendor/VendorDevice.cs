// Stand-in for the handheld vendor's SDK (Device.Service, Device.Utils.Serial): expansion power and serial device files, called members only.
using System.Collections.Generic;
using Stubs.Devices;

namespace Device.Service
{
    public partial interface IDeviceService
    {
        void SetExpansion3p3vPower(bool on);
    }

    /// <summary>The vendor's system services; this handheld offers "DeviceService".</summary>
    public static partial class ServiceManager
    {
        static readonly DeviceServiceBinder deviceService = new DeviceServiceBinder();

        public static Java.Lang.Object GetService(string name)
        {
            return name == "DeviceService" ? deviceService : null;
        }
    }

    public partial class DeviceServiceBinder : Java.Lang.Object, IDeviceService
    {
        /// <summary>Whether the 3.3 V supply of the expansion slot is on.</summary>
        public static bool Expansion3p3vPower { get; private set; }

        public void SetExpansion3p3vPower(bool on) { Expansion3p3vPower = on; }
    }

    public static partial class DeviceServiceStub
    {
        public static IDeviceService AsInterface(Java.Lang.Object binder)
        {
            return binder as IDeviceService;
        }
    }
}

namespace Device.Utils.Serial
{
    /// <summary>A serial device file of the handheld; the host says which stand-in device sits on which file.</summary>
    public partial class SerialPort
    {
        static readonly Dictionary<string, StandInDevice> devices = new Dictionary<string, StandInDevice>();
        Link link;

        public static void Attach(string path, StandInDevice device)
        {
            lock (devices) devices[path] = device;
        }

        public static void Detach(string path)
        {
            StandInDevice d;
            lock (devices)
            {
                if (!devices.TryGetValue(path, out d)) return;
                devices.Remove(path);
            }
            d.DropLinks();
        }

        public SerialPort(Java.IO.File device, int baudrate, int flags)
        {
            StandInDevice d;
            lock (devices)
                if (!devices.TryGetValue(device.Path, out d))
                    throw new Java.Lang.SecurityException("cannot open " + device.Path);
            if (!Device.Service.DeviceServiceBinder.Expansion3p3vPower)
                throw new Java.IO.IOException("no device answers on " + device.Path);
            link = d.Connect();
        }

        public System.IO.Stream InputStream { get { return link == null ? null : link.PhoneIn; } }
        public System.IO.Stream OutputStream { get { return link == null ? null : link.PhoneOut; } }

        public void Close()
        {
            if (link != null) link.Close();
        }

        public void ClosePort()
        {
            Close();
        }
    }
}
