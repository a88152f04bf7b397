using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.App;
using Android.Content;
using App.Gps.Settings;
using MIRITIA.Communication;
using MIRITIA.Components.UI;
using MIRITIA.Core;
using Zenith_Manager_Android.Activities;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_manager_Android.Profile;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.Utils
{
    /// <summary>
    /// Helpers shared by the app's screens: folders, the settings and profile files, the Bluetooth
    /// connection to a receiver, the saved receivers list and the receiver's modem link.
    /// </summary>
    public static class GNSSUtils
    {
        public const string EN_END_USER_LICENSE = "EndUserLicense_EN.html";
        public const string ID_END_USER_LICENSE = "EndUserLicense_ID.html";
        public const string ANDROID_PACKAGE = "package:";

        private const string RAW_DATA_FOLDER = "RawData";
        private const string NMEA_FOLDER = "NMEA";

        #region Folders
        /// <summary>
        /// The app's own files folder; it holds the settings, the profiles and the licence pages.
        /// </summary>
        public static string GetPersonalFolderPath()
        {
            return CreateFolder(Application.Context.FilesDir.AbsolutePath);
        }

        /// <summary>
        /// The folder on the shared storage where the receiver's raw data files are downloaded,
        /// ending with a separator (RawFileManager joins file names straight to it).
        /// </summary>
        public static string GetRawDataPath()
        {
            return CreateFolder(Path.Combine(GetApplicationStoragePath(), RAW_DATA_FOLDER)) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The folder on the shared storage where the NMEA stream is logged.
        /// </summary>
        public static string GetNMEAFilesDataPath()
        {
            return CreateFolder(Path.Combine(GetApplicationStoragePath(), NMEA_FOLDER));
        }

        private static string GetApplicationStoragePath()
        {
            return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, MainActivity.APPLICATION_NAME);
        }

        private static string CreateFolder(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }
        #endregion

        #region Settings and profiles
        /// <summary>
        /// Opens the profiles file (created from the Instruments.xml asset when missing) and the
        /// settings file (written with its defaults when missing).
        /// </summary>
        public static void CreateXMLFilesForProfilesAndSettings(ref InstrumentsProfiles instrumentsProfiles, ref XMLSettings settings)
        {
            instrumentsProfiles = new InstrumentsProfiles();

            string settingsFile = Path.Combine(GetPersonalFolderPath(), XMLSettings.FileName);
            bool exists = File.Exists(settingsFile);
            settings = new XMLSettings(settingsFile, MainActivity.APPLICATION_NAME, true);
            if (!exists)
                settings.Save();
        }

        /// <summary>
        /// Replaces the list with the profiles saved in the profiles file.
        /// </summary>
        public static void LoadInstrumentProfiles(GPSReceiver receiver, InstrumentsProfiles instrumentsProfiles, ref List<InstrumentProfile> profiles)
        {
            profiles = new List<InstrumentProfile>();
            if (instrumentsProfiles != null)
                instrumentsProfiles.LoadProfilesList(profiles);
        }
        #endregion

        #region Bluetooth
        /// <summary>
        /// With showDeviceList the saved receivers list opens, and the pick comes back to
        /// MainActivity under REQUEST_BTMANAGER; nothing is connected here. Otherwise a receiver is
        /// created for the address and connected over Bluetooth; true when it is connected.
        /// </summary>
        public static bool ConnectByBT(MainActivity activity, ref GPSReceiver receiver, bool showDeviceList, ref string btAddress, ref GNSSModel model)
        {
            if (showDeviceList)
            {
                activity.RunOnUiThread(() => activity.StartActivityForResult(new Intent(activity, typeof(BTManagerActivity)), MainActivity.REQUEST_BTMANAGER));
                return false;
            }

            if (string.IsNullOrEmpty(btAddress))
                return false;

            if (receiver != null)
                receiver.DisposeDevice(true);

            InstrumentProfileGPS profile = new InstrumentProfileGPS(true);
            profile.ComSettings.PortType = PortType.PortBT;
            profile.ComSettings.BTAddress = btAddress;
            receiver = new ZalnolixZenithReceiver(activity, profile, model);
            receiver.ConnectDevice();
            // A receiver that is not found, or does not answer with its identity, is not kept open;
            // the user is told and may try again.
            if (!receiver.IsConnected)
            {
                receiver.DisposeDevice(true);
                activity.RunOnUiThread(() => MIRITIA.Components.UI.Toast.MakeText(Application.Context, ResourceStrings.ReadPrefixedString(51286), Android.Widget.ToastLength.Long).Show());
                return false;
            }
            return true;
        }

        public static bool IsZenith25DeviceName(string name)
        {
            return DeviceNameContains(name, "ZENITH25");
        }

        public static bool IsZenith06DeviceName(string name)
        {
            return DeviceNameContains(name, "ZENITH06");
        }

        private static bool DeviceNameContains(string name, string model)
        {
            if (name == null)
                return false;
            return name.ToUpper().Replace(" ", "").Replace("_", "").Replace("-", "").Contains(model);
        }

        /// <summary>
        /// The QR code holds the receiver's name and then its address after the last space, or
        /// the bare address digits.
        /// </summary>
        public static string BTAddressFromQRCode(string code, out string name)
        {
            name = "";
            if (code == null)
                return "";
            int space = code.Trim().LastIndexOf(' ');
            if (space > 0)
                name = code.Trim().Substring(0, space).Trim();
            return BluetoothManager.ExtractBTAddressFromQRCode(code.Trim());
        }

        /// <summary>
        /// Adds the receiver to the saved receivers list unless its address is already there.
        /// </summary>
        public static void AddDeviceToBTList(string btAddress, string name)
        {
            ArrayList devices = new ArrayList();
            InstrumentsProfiles.LoadBTDevicesList(devices);
            foreach (BTDevice device in devices)
            {
                if (string.Compare(device.MACAddress, btAddress, true) == 0)
                    return;
            }
            BTDevice newDevice = new BTDevice();
            newDevice.DeviceName = string.IsNullOrEmpty(name) ? btAddress : name;
            newDevice.MACAddress = btAddress;
            newDevice.Paired = true;
            devices.Add(newDevice);
            InstrumentsProfiles.SaveBTDevicesList(devices);
        }
        #endregion

        #region Receiver
        public static bool CheckIfSDIsPresent(GPSReceiver receiver)
        {
            return receiver != null && receiver.IsConnected && receiver.IsSDCardPresent();
        }

        /// <summary>
        /// False when the receiver has no modem link to report (not connected, or its corrections
        /// come by radio or cable); otherwise active tells whether the link is up.
        /// </summary>
        public static bool GetGPRSStatus(GPSReceiver receiver, out bool active)
        {
            active = false;
            if (receiver == null || !receiver.IsConnected)
                return false;
            if (receiver.RTKDevice != RTKDevice.rtkGPRSInternal && receiver.RTKDevice != RTKDevice.rtkGPRSExternal)
                return false;
            active = receiver.IsConnectedGPRS();
            return true;
        }

        /// <summary>
        /// Switches the modem link: down when it is up, up when it is down.
        /// </summary>
        public static void DoManageGPRS(GPSReceiver receiver)
        {
            bool active;
            if (!GetGPRSStatus(receiver, out active))
                return;
            if (active)
                receiver.DisconnectGPRS();
            else
                receiver.ConnectGPRS();
        }

        /// <summary>
        /// Writes what the receiver reported to a text file under the app's storage folder and
        /// tells where.
        /// </summary>
        public static void ExportInfoFile(Activity activity, GPSReceiver receiver, string appName, string appVersion)
        {
            string fileName = Path.Combine(CreateFolder(GetApplicationStoragePath()), receiver.ModelName + "_" + receiver.SerialReceiver + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".txt");
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine(appName + " " + appVersion);
                writer.WriteLine("Model: " + receiver.ModelName);
                writer.WriteLine("Serial: " + receiver.SerialReceiver);
                writer.WriteLine("Firmware: " + receiver.Firmware);
                writer.WriteLine("GNSS engine serial: " + receiver.GNSSMESerialNumber);
                writer.WriteLine("GNSS engine hardware: " + receiver.GNSSMEHardwareVersion);
                writer.WriteLine("GNSS engine firmware: " + receiver.GNSSMEFirmwareVersion);
                writer.WriteLine("GNSS engine boot: " + receiver.GNSSMEBootVersion);
                writer.WriteLine("GSM module: " + receiver.GSMModuleName);
                writer.WriteLine("GSM IMEI: " + receiver.GSMIMEINumber);
                writer.WriteLine("Radio module: " + receiver.RadioModuleName);
                writer.WriteLine("Radio firmware: " + receiver.RadioFirmwareVersion);
            }
            activity.RunOnUiThread(() => Messages.MessageInformationOK(activity, appName, fileName));
        }
        #endregion

        #region About
        public static void OpenAboutActivity()
        {
            Messages.MessageInformationOK(MainActivity.AppActivity, MainActivity.APPLICATION_NAME, MainActivity.APPLICATION_NAME + Common.CR + "V" + MainActivity.APPLICATION_VERSION);
        }
        #endregion

        #region Names and values
        public static string GetNewServerName(ArrayList servers)
        {
            List<string> names = new List<string>();
            foreach (NTRIPServer server in servers)
                names.Add(server.Name);
            return GetNewName("NTRIP Server ", names);
        }

        public static string GetNewProviderName(ArrayList providers)
        {
            List<string> names = new List<string>();
            foreach (GSMProvider provider in providers)
                names.Add(provider.Name);
            return GetNewName("Provider ", names);
        }

        private static string GetNewName(string prefix, List<string> names)
        {
            int n = 1;
            while (names.Contains(prefix + n.ToString()))
                n++;
            return prefix + n.ToString();
        }

        /// <summary>
        /// "1.5 MB" style size: bytes up to 1023, then KB, MB and GB with one decimal.
        /// </summary>
        public static string BytesToString(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            if (unit == 0)
                return bytes.ToString(CultureInfo.InvariantCulture) + " " + units[0];
            return value.ToString("0.0", CultureInfo.InvariantCulture) + " " + units[unit];
        }

        /// <summary>
        /// Reads the receiver's position fields, written as the base position is sent to it:
        /// degrees and decimal minutes (DDMM.mmmm, DDDMM.mmmm for the longitude) with a leading
        /// minus or a trailing S/W for the southern and western halves, and the height in metres.
        /// Latitude and longitude come back in radians.
        /// </summary>
        public static void ParseLatLongHeightFromOWI(string latitude, string longitude, string height, out double dLatitude, out double dLongitude, out double dHeight)
        {
            dLatitude = DegreesMinutesToRadians(latitude);
            dLongitude = DegreesMinutesToRadians(longitude);
            dHeight = StringConverter.StringToDouble(height.Trim());
        }

        private static double DegreesMinutesToRadians(string text)
        {
            string value = text.Trim().ToUpper();
            double sign = 1;
            if (value.EndsWith("S") || value.EndsWith("W"))
            {
                sign = -1;
                value = value.Substring(0, value.Length - 1);
            }
            else if (value.EndsWith("N") || value.EndsWith("E"))
                value = value.Substring(0, value.Length - 1);
            if (value.StartsWith("-"))
            {
                sign = -sign;
                value = value.Substring(1);
            }
            double number = StringConverter.StringToDouble(value);
            double degrees = Math.Floor(number / 100);
            double minutes = number - degrees * 100;
            return sign * (degrees + minutes / 60) * Math.PI / 180;
        }
        #endregion
    }
}
