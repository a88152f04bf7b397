// Stand-in Bluetooth radio: the host registers paired and nearby devices; sockets and GATT reach them here.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Bluetooth;

namespace Stubs.Devices
{
    /// <summary>A device that can stand behind a Bluetooth address.</summary>
    public abstract partial class StandInDevice
    {
        readonly List<Link> links = new List<Link>();

        /// <summary>RFCOMM channel its serial service listens on; a socket to another channel is refused.</summary>
        public int Channel = 1;

        /// <summary>GATT services it offers (null: no BLE service).</summary>
        public virtual IList<BluetoothGattService> GattServices { get { return null; } }

        /// <summary>Called on a thread of the radio when a phone socket connects; the device serves the link.</summary>
        protected abstract void Serve(Link link);

        /// <summary>Reads the link line by line (CR or LF ends a line, empty lines are skipped) and hands each on; a lost link is closed.
        /// With emptyLines, CR alone ends a line, LF is skipped and empty lines are handed on too.</summary>
        protected static void ServeLines(Link link, Action<string> onLine, bool emptyLines = false)
        {
            var line = new System.Text.StringBuilder();
            var buffer = new byte[256];
            try
            {
                while (true)
                {
                    int n = link.DeviceIn.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < n; i++)
                    {
                        char c = (char)buffer[i];
                        if (c == '\n' && emptyLines)
                            continue;
                        if (c == '\r' || c == '\n')
                        {
                            if (line.Length > 0 || emptyLines) onLine(line.ToString());
                            line.Clear();
                        }
                        else
                            line.Append(c);
                    }
                }
            }
            catch (Exception)
            {
                link.Close();
            }
        }

        /// <summary>Opens a link to the device (a socket, a USB adapter or a serial file reaching it).</summary>
        public Link Connect()
        {
            var link = new Link();
            lock (links) links.Add(link);
            var t = new Thread(() => Serve(link)) { IsBackground = true, Name = GetType().Name };
            t.Start();
            return link;
        }

        /// <summary>Drops every open link of this device (it went out of range or was switched off).</summary>
        public void DropLinks()
        {
            lock (links)
            {
                foreach (var l in links) l.Close();
                links.Clear();
            }
        }
    }

    public partial class RadioEntry
    {
        public string Name;
        public string Address;
        public StandInDevice Device;
        public bool Paired;
        public short Rssi = -60;
        public BluetoothDeviceType Type = BluetoothDeviceType.Classic;
    }

    /// <summary>The registry the host fills: the phone's paired devices and those in range.</summary>
    public static partial class BluetoothRadio
    {
        static readonly List<RadioEntry> entries = new List<RadioEntry>();
        static readonly List<BluetoothServerSocket> listeners = new List<BluetoothServerSocket>();

        /// <summary>Whether the phone's adapter is switched on.</summary>
        public static bool Enabled = true;

        public static RadioEntry Pair(string name, string address, StandInDevice device)
        {
            return Add(name, address, device, true);
        }

        public static RadioEntry AddNearby(string name, string address, StandInDevice device)
        {
            return Add(name, address, device, false);
        }

        static RadioEntry Add(string name, string address, StandInDevice device, bool paired)
        {
            var e = new RadioEntry { Name = name, Address = address.ToUpperInvariant(), Device = device, Paired = paired };
            if (device != null && device.GattServices != null)
                e.Type = BluetoothDeviceType.Le;
            lock (entries)
            {
                entries.RemoveAll(x => x.Address == e.Address);
                entries.Add(e);
            }
            return e;
        }

        /// <summary>The device leaves: it is no longer found and its open links drop.</summary>
        public static void Remove(string address)
        {
            RadioEntry e = Find(address);
            lock (entries) entries.Remove(e);
            if (e != null && e.Device != null)
                e.Device.DropLinks();
        }

        /// <summary>Forgets every device and listening socket (a fresh phone).</summary>
        public static void Reset()
        {
            List<RadioEntry> old;
            lock (entries) { old = new List<RadioEntry>(entries); entries.Clear(); }
            foreach (var e in old)
                if (e.Device != null) e.Device.DropLinks();
            lock (listeners) listeners.Clear();
            Enabled = true;
        }

        public static RadioEntry Find(string address)
        {
            if (address == null) return null;
            lock (entries)
                return entries.Find(x => string.Equals(x.Address, address, StringComparison.OrdinalIgnoreCase));
        }

        public static List<RadioEntry> Entries
        {
            get { lock (entries) return new List<RadioEntry>(entries); }
        }

        internal static void Listen(BluetoothServerSocket socket)
        {
            lock (listeners) listeners.Add(socket);
        }

        internal static void StopListening(BluetoothServerSocket socket)
        {
            lock (listeners) listeners.Remove(socket);
        }

        /// <summary>A remote device opens a connection to a service the phone listens on (server side of the app).
        /// Returns the link, whose Device streams the caller uses, or null when nothing listens on that UUID.</summary>
        public static Link ConnectToPhone(string fromAddress, string uuid)
        {
            BluetoothServerSocket server = null;
            lock (listeners)
                server = listeners.FindLast(s => string.Equals(s.ServiceUuid, uuid, StringComparison.OrdinalIgnoreCase));
            if (server == null) return null;
            RadioEntry e = Find(fromAddress);
            var device = e != null ? new BluetoothDevice(e) : new BluetoothDevice(new RadioEntry { Address = fromAddress, Name = fromAddress });
            var link = new Link();
            return server.Offer(link, device) ? link : null;
        }
    }
}
