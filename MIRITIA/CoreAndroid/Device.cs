/*
 * Answers questions about the running hardware and system by reading Build properties, the
 * resource Configuration and system services: which handheld model this is, tablet or landscape
 * layout, CPU ABI, camera presence, status bar height, natural orientation and usable
 * connectivity. The class keeps no state. Every call reads fresh values, so ControllerModel is
 * recomputed from the Build strings on each access, and CheckInternet reflects the network at the
 * moment of the call.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace MIRITIA.CoreAndroid
{
    public static class Device
    {
        /// <summary>
        /// Compares upper-cased Build manufacturer, brand, model or device strings against known
        /// handhelds in a fixed order, and the first match wins. A new rule placed above an
        /// existing one can therefore capture its devices. Rules differ in which Build field they
        /// test, and some use StartsWith or Contains instead of equality.
        /// </summary>
        public static ControllerModel ControllerModel
        {
            get
            {
                if (Build.Manufacturer.ToUpper() == "HHG" && (Build.Model.ToUpper() == "NAUTIZ X8" || Build.Model.ToUpper() == "ZENIUS8"))
                    return ControllerModel.NautizX8;
                if (Build.Device.ToUpper() == "EVODROID_R7V2")
                    return ControllerModel.GeoTabPro;
                if (Build.Brand.ToUpper() == "HANDHELD" && Build.Device.ToUpper() == "ALGIZRT7")
                    return ControllerModel.AlgizRT7;
                if (Build.Brand.ToUpper() == "GETAC" && Build.Device.ToUpper() == "ZX70")
                    return ControllerModel.Getac_Z700;
                if (Build.Brand.ToUpper() == "SAMSUNG" && Build.Model.ToUpper() == "SM-T365")
                    return ControllerModel.Samsung_TabActive1;
                if (Build.Brand.ToUpper() == "JUNIPERSYSTEMS" && Build.Model.ToUpper() == "MESA2")
                    return ControllerModel.Mesa2;
                if ((Build.Manufacturer.ToUpper() == "GEOELECTRON" && Build.Model.ToUpper().Contains("ZENIUSX")) || (Build.Manufacturer.ToUpper() == "ZALNOLIX" && Build.Model.ToUpper().Contains("ZENIUSX")))
                     return ControllerModel.ZeniusX;
                if (Build.Manufacturer.ToUpper() == "PANASONIC" && Build.Model.ToUpper() == "FZ-B2D")
                    return ControllerModel.Panasonic_FZB2D;
                if (Build.Manufacturer.ToUpper() == "K-TOUCH" && (Build.Model.ToUpper() == "UT30" || Build.Model.ToUpper() == "TB85"))
                    return ControllerModel.Zenius800;
                if ((Build.Manufacturer.ToUpper() == "WIND" && Build.Model.ToUpper() == "LT800") ||
                    (Build.Manufacturer.ToUpper() == "ZOOMSMART" && Build.Model.ToUpper() == "LT600T"))
                    return ControllerModel.Spot20;
                if (Build.Manufacturer.ToUpper().StartsWith("JUNIPER") && Build.Model.ToUpper() == "MS3A")
                    return ControllerModel.Mesa3;
                if (Build.Brand.ToUpper() == "ALPS" && Build.Model.ToUpper() == "T17A")
                    return ControllerModel.HowayGIS_HC1;
                if (Build.Manufacturer.ToUpper() == "PANASONIC" && Build.Model.ToUpper() == "FZ-A2A")
                    return ControllerModel.Panasonic_FZA2A;
                if ((Build.Manufacturer.ToUpper() == "JUNIPERSYSTEMS" || Build.Manufacturer.ToUpper() == "JUNIPER SYSTEMS" || Build.Manufacturer.ToUpper() == "JUNIPER") && Build.Model.ToUpper() == "AG3")
                    return ControllerModel.Allegro3;
                if (Build.Manufacturer.ToUpper().StartsWith("UNISCOPE") && Build.Model.ToUpper() == "NAUTIZ_X6")
                    return ControllerModel.NautizX6;
                // Fallback for any device that no rule above recognizes.
                return ControllerModel.AndroidDevie;
            }
        }

        /// <summary>
        /// Three controller models count as tablets whatever their screen reports. Otherwise the
        /// screen size bucket decides: large and xlarge give true, small and normal give false.
        /// </summary>
        public static bool IsTablet(Context context)
		{
            if (ControllerModel == ControllerModel.Mesa3 || ControllerModel == ControllerModel.Zenius800 || ControllerModel == ControllerModel.Spot20)
                return true;

            // Masking ScreenLayout with SizeMask keeps only the size bits. Because the size
            // constants grow with size, the >= test accepts SizeLarge and anything bigger.
            return ((int)context.Resources.Configuration.ScreenLayout & (int)ScreenLayout.SizeMask) >= (int)ScreenLayout.SizeLarge;
		}

        public static bool IsLandscape(Context context)
        {
            return context.Resources.Configuration.Orientation == Orientation.Landscape;
        }

        /// <summary>
        /// Density is 1 at the 160 dpi baseline, so any screen denser than mdpi counts as high
        /// resolution, for example 1.5 at 240 dpi.
        /// </summary>
        public static bool IsHighResolution(DisplayMetrics metrics)
        {
            return metrics.Density > 1;
        }

        public static bool IsX86Architecture()
        {
            // Uses the single legacy CpuAbi value, compared without regard to case.
            return Build.CpuAbi.ToUpper() == "X86";
        }

        public static string GetCPUAbi()
        {
            // From API 21 the first entry of SupportedAbis is the preferred ABI. An empty list
            // returns "". Older systems fall back to the single CpuAbi value.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                System.Collections.Generic.IList<string> stringList = Build.SupportedAbis;
                if (stringList.Count > 0)
                    return stringList[0];
                return "";
            }
            return Build.CpuAbi;
        }

        public static bool HasCamera(Context context)
        {
            // Asks the package manager whether the system declares the camera feature.
            return context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);
        }

        /// <summary>
        /// Ritorna la risoluzione della barra superiore del sistema operativo
        /// </summary>
        /// <param name="metrics"></param>
        /// <returns></returns>
        public static int GetStatusBarHeight(DisplayMetrics metrics)
        {
            int result = 25;

            // Density times 160 gives the dpi bucket, truncated to an int. Only the four exact
            // buckets are mapped: density 1.5 gives 240 and then 38 pixels, density 2 gives 320
            // and then 50. Any other density, such as 3 (480), falls to the default of 25.
            switch ((int)(metrics.Density * 160))
            {
                case 160:
                    result = 25;
                    break;
                case 120:
                    result = 19;
                    break;
                case 240:
                    result = 38;
                    break;
                case 320:
                    result = 50;
                    break;
                default:
                    result = 25;
                    break;
            }
            return result;
        }

        public static SurfaceOrientation GetSurfaceOrientation(Context context)
        {
            // Current rotation of the default display relative to its natural orientation.
            return context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Rotation;
        }

        public static Orientation GetDeviceDefaultOrientation(Context context)
        {
            var windowManager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            var config = context.Resources.Configuration;
            var rotation = windowManager.DefaultDisplay.Rotation;

            // Finds the device's natural orientation. If the display is unrotated or turned 180
            // degrees and the layout is still landscape, the natural orientation is landscape. The
            // same holds if it is turned 90 or 270 degrees and the layout shows portrait. Every
            // other combination is treated as portrait.
            if (((rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) &&
                 config.Orientation == Orientation.Landscape)
                || ((rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270) &&
                    config.Orientation == Orientation.Portrait))
            {
                return Orientation.Landscape;
            }

            return Orientation.Portrait;
        }

        public static bool CheckInternet(Context context)
        {
            try
            {
                // GetSystemService returns null or throws on failure, and any exception in this
                // method ends in the catch, which returns false.
                ConnectivityManager conMng = (ConnectivityManager)context.GetSystemService("connectivity");
                // A network must exist and report itself connected. A network that is merely
                // available or still connecting gives false.
                bool bAvailable = conMng.ActiveNetworkInfo != null && conMng.ActiveNetworkInfo.IsConnected;

                if (bAvailable == true)
                {
                    // Se Wi-Fi si assicura che possa trasferire 
                    if (conMng.ActiveNetworkInfo.Type == ConnectivityType.Wifi)
                    {
                        // On Wi-Fi the link speed, which Android reports in Mbps, must exceed 3.
                        // Missing connection info gives false. Any non-Wi-Fi connected network is
                        // accepted without a speed check.
                        WifiInfo wifij = ((WifiManager)context.GetSystemService("wifi")).ConnectionInfo;
                        if (wifij != null)
                            return wifij.LinkSpeed > 3; // Network speed in Mbps
                        return false;
                    }
                    else
                        return true;
                }
                else
                    return false;
            }
            catch { return false; }
        }
    }
}
