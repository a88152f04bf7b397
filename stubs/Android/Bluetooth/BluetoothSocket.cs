// Stand-in for Android.Bluetooth.BluetoothSocket and BluetoothServerSocket: RFCOMM links to stand-in devices.
using System;
using System.Collections.Generic;
using System.Threading;
using Stubs.Devices;

namespace Android.Bluetooth
{
    public partial class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        readonly int channel;
        Link link;
        bool closed;

        internal BluetoothSocket(BluetoothDevice device, int channel)
        {
            this.device = device;
            this.channel = channel;
        }

        internal BluetoothSocket(BluetoothDevice device, Link link)
        {
            this.device = device;
            this.link = link;
        }

        public BluetoothDevice RemoteDevice { get { return device; } }

        public bool IsConnected { get { return link != null && !closed && !link.IsClosed; } }

        /// <summary>Blocks while connecting; fails as a device out of range does (IOException).</summary>
        public void Connect()
        {
            if (closed) throw new Java.IO.IOException("socket closed");
            if (!BluetoothRadio.Enabled) throw new Java.IO.IOException("Bluetooth is off");
            Thread.Sleep(50);
            RadioEntry e = BluetoothRadio.Find(device.Address);
            if (e == null || e.Device == null)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            if (channel > 0 && channel != e.Device.Channel)
                throw new Java.IO.IOException("Connection refused on channel " + channel);
            link = e.Device.Connect();
            if (closed) link.Close();
        }

        public System.IO.Stream InputStream
        {
            get
            {
                return (link ?? Unconnected()).PhoneIn;
            }
        }

        public System.IO.Stream OutputStream
        {
            get
            {
                return (link ?? Unconnected()).PhoneOut;
            }
        }

        public void Close()
        {
            closed = true;
            if (link != null) link.Close();
        }

        /// <summary>Streams of a socket that never connected: reading or writing fails.</summary>
        static Link Unconnected()
        {
            var l = new Link();
            l.Close();
            return l;
        }
    }

    public partial class BluetoothServerSocket : Java.Lang.Object
    {
        readonly Queue<BluetoothSocket> pending = new Queue<BluetoothSocket>();
        bool closed;

        internal BluetoothServerSocket(string name, string uuid)
        {
            ServiceName = name;
            ServiceUuid = uuid;
        }

        internal string ServiceName { get; private set; }
        internal string ServiceUuid { get; private set; }

        internal bool Offer(Link link, BluetoothDevice from)
        {
            lock (pending)
            {
                if (closed) return false;
                pending.Enqueue(new BluetoothSocket(from, link));
                Monitor.PulseAll(pending);
                return true;
            }
        }

        /// <summary>Blocks until a remote device connects; Close makes it throw.</summary>
        public BluetoothSocket Accept()
        {
            lock (pending)
            {
                while (pending.Count == 0 && !closed)
                    Monitor.Wait(pending);
                if (closed) throw new Java.IO.IOException("bt socket closed, read return: -1");
                return pending.Dequeue();
            }
        }

        public void Close()
        {
            lock (pending)
            {
                closed = true;
                Monitor.PulseAll(pending);
            }
            BluetoothRadio.StopListening(this);
        }
    }
}
