using MIRITIA.Core;
using MIRITIA.Instruments.GPS;
using Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// The set-up commands the app's tools send: the NMEA output of the receiver's ports and the
    /// antennas of the receiver's antenna list. The command heads are hidden tags; the values
    /// follow them comma separated, distances in metres.
    /// </summary>
    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {
        /// <summary>
        /// Port, baud rate, then each sentence's interval in ms (0 = off), GGA, GLL, GSA, GSV,
        /// GST, RMC, ZDA, VTG. The receiver restarts to apply it.
        /// </summary>
        public override void StartNMEAOutput(TNMEAOutput nmeaOutput)
        {
            if (nmeaOutput == null)
                return;
            SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngNMEAOutput) + "," + string.Join(",", nmeaOutput.Port, nmeaOutput.BaudRate,
                nmeaOutput.GGA, nmeaOutput.GLL, nmeaOutput.GSA, nmeaOutput.GSV, nmeaOutput.GST, nmeaOutput.RMC, nmeaOutput.ZDA, nmeaOutput.VTG));
        }

        /// <summary>
        /// Adds (or replaces) the named antenna in the receiver's antenna list; sResponse is the
        /// receiver's answer.
        /// </summary>
        public override bool SetAntennaSettings(string sName, double dVerticalHeight, double dHztHeight, double dReferencePoint,
            double dPhaseCenter, double dRTKPhaseCenter, double dAntennaPhaseCenter, double dRTKReferencePoint,
            double dAntennaReferencePoint, out string sResponse)
        {
            string sCommand = Utils.GetPlatformLanguageTag(TLngTags.lngAntennaSet) + "," + sName;
            foreach (double dValue in new double[] { dVerticalHeight, dHztHeight, dReferencePoint, dPhaseCenter, dRTKPhaseCenter, dAntennaPhaseCenter, dRTKReferencePoint, dAntennaReferencePoint })
                sCommand += "," + dValue.ToString("0.0000", StringConverter.nfs.nfi);
            return SendQuery(sCommand, out sResponse) && sResponse.IndexOf("FAILED") < 0;
        }

        /// <summary>
        /// The receiver's antenna list, as its answer gives the names.
        /// </summary>
        public override bool GetAntennasList(out string sResponse)
        {
            return SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngAntennaList), out sResponse) && sResponse.IndexOf("FAILED") < 0;
        }
    }
}
