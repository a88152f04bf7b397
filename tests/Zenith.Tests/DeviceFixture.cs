using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.App;
using Stubs.Devices;

namespace Zenith.Tests
{
    // The device tests' common setup: a temporary device root per test and an empty Bluetooth radio.
    public abstract class DeviceFixture : IDisposable
    {
        protected readonly string root;

        protected DeviceFixture(string prefix)
        {
            root = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Host.DeviceRoot = root;
            BluetoothRadio.Reset();
        }

        public void Dispose()
        {
            BluetoothRadio.Reset();
            try { Directory.Delete(root, true); } catch { }
        }

        protected static bool WaitFor(Func<bool> condition, int millis)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > millis) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
