// Stand-in for the Hoho USB serial library (Hoho.Android.UsbSerial): drivers for attached USB-serial adapters, called members only.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Hardware.Usb;
using Stubs.Devices;

namespace Hoho.Android.UsbSerial.Driver
{
    public enum Parity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }

    public enum StopBits
    {
        One = 1,
        Two = 2,
        OnePointFive = 3,
    }

    public partial interface IUsbSerialPort
    {
        int Write(byte[] src, int timeoutMillis);
    }

    public partial interface IUsbSerialDriver
    {
        UsbDevice Device { get; }
        IList<IUsbSerialPort> Ports { get; }
    }

    /// <summary>Finds the attached USB devices that have a serial device behind them.</summary>
    public partial class UsbSerialProber
    {
        public static UsbSerialProber DefaultProber { get { return new UsbSerialProber(); } }

        public IList<IUsbSerialDriver> FindAllDrivers(UsbManager usbManager)
        {
            var list = new List<IUsbSerialDriver>();
            foreach (var d in usbManager.DeviceList.Values)
                if (d.SerialDevice != null) list.Add(new SerialDriver(d));
            return list;
        }
    }

    partial class SerialDriver : IUsbSerialDriver
    {
        readonly List<IUsbSerialPort> ports = new List<IUsbSerialPort>();

        public SerialDriver(UsbDevice device)
        {
            Device = device;
            ports.Add(new SerialPortOfDriver(this));
        }

        public UsbDevice Device { get; private set; }
        public IList<IUsbSerialPort> Ports { get { return ports; } }
    }

    partial class SerialPortOfDriver : IUsbSerialPort
    {
        public SerialPortOfDriver(SerialDriver driver) { Driver = driver; }

        public SerialDriver Driver { get; private set; }
        public Link Link;

        public int Write(byte[] src, int timeoutMillis)
        {
            if (Link == null) throw new Java.IO.IOException("port not open");
            Link.PhoneOut.Write(src, 0, src.Length);
            return src.Length;
        }
    }
}

namespace Hoho.Android.UsbSerial.Util
{
    using Hoho.Android.UsbSerial.Driver;

    public partial class SerialDataReceivedArgs : EventArgs
    {
        public SerialDataReceivedArgs(byte[] data) { Data = data; }
        public byte[] Data { get; private set; }
    }

    /// <summary>Opens the port and raises DataReceived, from its own thread, for each chunk read.</summary>
    public partial class SerialInputOutputManager : IDisposable
    {
        readonly SerialPortOfDriver port;
        Thread reader;

        public SerialInputOutputManager(IUsbSerialPort port)
        {
            this.port = (SerialPortOfDriver)port;
            BaudRate = 9600;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
        }

        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public bool IsOpen { get; private set; }

        public event EventHandler<SerialDataReceivedArgs> DataReceived;

        public void Open(UsbManager usbManager, int readBufferSize)
        {
            if (IsOpen) throw new InvalidOperationException("Already open");
            if (!usbManager.HasPermission(port.Driver.Device)) throw new Java.IO.IOException("No permission for the USB device");
            Link link = port.Driver.Device.SerialDevice.Connect();
            port.Link = link;
            IsOpen = true;
            reader = new Thread(() =>
            {
                var buffer = new byte[readBufferSize];
                try
                {
                    while (true)
                    {
                        int n = link.PhoneIn.Read(buffer, 0, buffer.Length);
                        var data = new byte[n];
                        Array.Copy(buffer, data, n);
                        var h = DataReceived;
                        if (h != null) h(this, new SerialDataReceivedArgs(data));
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true, Name = "UsbSerialReader" };
            reader.Start();
        }

        public void Close()
        {
            IsOpen = false;
            if (port.Link != null) port.Link.Close();
            port.Link = null;
        }

        public void Dispose() { Close(); }
    }
}
