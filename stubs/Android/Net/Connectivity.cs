// Stand-in for Android.Net connectivity and Android.Net.Wifi: the network state the host sets
// (Android.App.Host.SetNetwork); by default the device is online over Wi-Fi.
using System;

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1, Bluetooth = 7 }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }
        public NetworkInfo ActiveNetworkInfo { get { return Android.App.Host.NetworkConnected ? new NetworkInfo(Android.App.Host.NetworkType) : null; } }
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal bool connected = true;
        internal NetworkInfo(ConnectivityType type) { Type = type; }
        public ConnectivityType Type { get; private set; }
        public bool IsConnected { get { return connected; } }
    }
}

namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
        internal WifiManager() { }
        public WifiInfo ConnectionInfo { get { return Android.App.Host.NetworkConnected && Android.App.Host.NetworkType == ConnectivityType.Wifi ? new WifiInfo() : null; } }
    }

    public partial class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo() { }
        /// <summary>Link speed in Mbps.</summary>
        public int LinkSpeed { get { return Android.App.Host.WifiLinkSpeed; } }
        public int Rssi { get { return -50; } }
        public int IpAddress { get { return 0x0100007f; } }
        public string MacAddress { get { return "02:00:00:00:00:00"; } }
    }
}
