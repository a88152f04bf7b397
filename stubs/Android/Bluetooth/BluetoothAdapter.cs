// Stand-in for Android.Bluetooth.BluetoothAdapter: answers from the stand-in radio (Stubs.Devices.BluetoothRadio).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Stubs.Devices;

namespace Android.Bluetooth
{
    public partial class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        static readonly BluetoothAdapter adapter = new BluetoothAdapter();
        readonly object sync = new object();
        bool discovering;
        int discoveryRun;
        readonly List<ILeScanCallback> leScans = new List<ILeScanCallback>();

        public static BluetoothAdapter DefaultAdapter { get { return adapter; } }

        public bool IsEnabled { get { return BluetoothRadio.Enabled; } }

        public bool Enable()
        {
            BluetoothRadio.Enabled = true;
            return true;
        }

        public bool IsDiscovering { get { lock (sync) return discovering; } }

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var list = new List<BluetoothDevice>();
                if (IsEnabled)
                    foreach (var e in BluetoothRadio.Entries)
                        if (e.Paired) list.Add(new BluetoothDevice(e));
                return list;
            }
        }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (!CheckBluetoothAddress(address))
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            RadioEntry e = BluetoothRadio.Find(address);
            return new BluetoothDevice(e ?? new RadioEntry { Address = address.ToUpperInvariant() });
        }

        public static bool CheckBluetoothAddress(string address)
        {
            if (address == null || address.Length != 17) return false;
            for (int i = 0; i < 17; i++)
            {
                char c = address[i];
                if (i % 3 == 2) { if (c != ':') return false; }
                else if (!Uri.IsHexDigit(c) || char.IsLower(c)) return false;
            }
            return true;
        }

        /// <summary>Every device in range is found, one broadcast each (ActionFound), then ActionDiscoveryFinished.</summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled) return false;
            int run;
            lock (sync)
            {
                discovering = true;
                run = ++discoveryRun;
            }
            var t = new Thread(() =>
            {
                Broadcast(new Intent(ActionDiscoveryStarted));
                foreach (var e in BluetoothRadio.Entries)
                {
                    Thread.Sleep(100);
                    lock (sync) if (run != discoveryRun || !discovering) return;
                    var found = new Intent(BluetoothDevice.ActionFound);
                    found.PutExtra(BluetoothDevice.ExtraDevice, new BluetoothDevice(e));
                    found.PutExtra(BluetoothDevice.ExtraName, e.Name);
                    found.PutExtra(BluetoothDevice.ExtraRssi, e.Rssi);
                    Broadcast(found);
                }
                lock (sync)
                {
                    if (run != discoveryRun || !discovering) return;
                    discovering = false;
                }
                Broadcast(new Intent(ActionDiscoveryFinished));
            }) { IsBackground = true, Name = "BluetoothDiscovery" };
            t.Start();
            return true;
        }

        public bool CancelDiscovery()
        {
            bool was;
            lock (sync)
            {
                was = discovering;
                discovering = false;
                discoveryRun++;
            }
            if (was)
                Broadcast(new Intent(ActionDiscoveryFinished));
            return IsEnabled;
        }

        static void Broadcast(Intent intent)
        {
            Context context = Android.App.Application.Context;
            if (context != null)
                context.SendBroadcast(intent);
        }

        public BluetoothServerSocket ListenUsingRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            if (!IsEnabled) throw new Java.IO.IOException("Bluetooth is off");
            var s = new BluetoothServerSocket(name, uuid.ToString());
            BluetoothRadio.Listen(s);
            return s;
        }

        public BluetoothServerSocket ListenUsingInsecureRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            return ListenUsingRfcommWithServiceRecord(name, uuid);
        }

        /// <summary>Reports each Bluetooth LE device in range once to the callback, on a radio thread.</summary>
        public bool StartLeScan(ILeScanCallback callback)
        {
            if (!IsEnabled || callback == null) return false;
            lock (leScans) leScans.Add(callback);
            var t = new Thread(() =>
            {
                foreach (var e in BluetoothRadio.Entries)
                {
                    if (e.Type != BluetoothDeviceType.Le && e.Type != BluetoothDeviceType.Dual) continue;
                    Thread.Sleep(100);
                    lock (leScans) if (!leScans.Contains(callback)) return;
                    callback.OnLeScan(new BluetoothDevice(e), e.Rssi, new byte[0]);
                }
            }) { IsBackground = true, Name = "LeScan" };
            t.Start();
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (leScans) leScans.Remove(callback);
        }

        public partial interface ILeScanCallback : Android.Runtime.IJavaObject
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }
}
