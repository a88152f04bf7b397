/*
 * Holds a GPS instrument profile (rover or base) with its GPS, RTK and antenna settings plus a
 * base position. It adds copying, Java stream serialization and a readable connection summary.
 * Antenna changes are tracked through the antenna's Modified flag: UpdateProfile notifies
 * ProcUpdateProfile only while the flag is set, and ResetModified clears it.
 */
using System;
using System.Xml.Serialization;

using Android.Runtime;
using Java.Interop;

using MIRITIA.Core;
using MIRITIA.Instruments;
using MIRITIA.Math;

using Zenith_Manager_Android.GPS;

namespace Zenith_manager_Android.Profile
{
    public class InstrumentProfileGPS : InstrumentProfile
    {
        public GPSSettings GPSSettings;
        public RTKSettings RTKSettings;
        public GPSAntenna AntennaSettings;
        public GPSPosition BaseGPSPosition = new GPSPosition();

        /// <summary>
        /// Passing true makes a rover profile and false a base profile; the three settings objects
        /// start at their defaults.
        /// </summary>
        public InstrumentProfileGPS(bool bRover)
        {
            if (bRover)
                InstrumentType = InstrumentType.itGPSRover;
            else
                InstrumentType = InstrumentType.itGPSBase;

            RTKSettings = new RTKSettings();
            GPSSettings = new GPSSettings();
            AntennaSettings = new GPSAntenna();
        }

        /// <summary>
        /// JNI activation constructor; it leaves InstrumentType to the base type but still creates
        /// the settings objects, so readObject and the other members find them present.
        /// </summary>
        public InstrumentProfileGPS(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            RTKSettings = new RTKSettings();
            GPSSettings = new GPSSettings();
            AntennaSettings = new GPSAntenna();
        }

        public InstrumentProfileGPS Clone()
        {
            // The constructor argument keeps the rover/base choice, which is then set again from
            // InstrumentType.
            InstrumentProfileGPS Res = new InstrumentProfileGPS(InstrumentType == InstrumentType.itGPSRover);
                // Only ComSettings and RTKSettings go through their own Clone; the other members
                // are assigned as they stand.
                Res.ComSettings = ComSettings.Clone();
                Res.Current = Current;
                Res.IDInstrument = IDInstrument;
                Res.InstrumentType = InstrumentType;
                Res.Name = Name;
                Res.GPSSettings = GPSSettings;

                Res.RTKSettings = RTKSettings.Clone();
                Res.AntennaSettings = AntennaSettings;
                Res.BaseGPSPosition = BaseGPSPosition;

            return Res;
        }

        /// <summary>
        /// Java serialization hook; it must read in exactly the order writeObject writes: three
        /// objects, then height, latitude and longitude.
        /// </summary>
        [Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void readObject(Java.IO.ObjectInputStream stream)
        {
            RTKSettings = (RTKSettings) stream.ReadObject();
            GPSSettings = (GPSSettings) stream.ReadObject();
            AntennaSettings = (GPSAntenna) stream.ReadObject();
            
            // Fills the existing BaseGPSPosition instance rather than creating a new one.
            BaseGPSPosition.Height      = stream.ReadDouble();
            BaseGPSPosition.Latitude    = stream.ReadDouble();
            BaseGPSPosition.Longitude   = stream.ReadDouble();
        }
        
        [Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void writeObject(Java.IO.ObjectOutputStream stream)
        {
            stream.WriteObject(RTKSettings);
            stream.WriteObject(GPSSettings);
            stream.WriteObject(AntennaSettings);

            stream.WriteDouble(BaseGPSPosition.Height);
            stream.WriteDouble(BaseGPSPosition.Latitude);
            stream.WriteDouble(BaseGPSPosition.Longitude);
        }
        
        /// <summary>
        /// Builds a multi-line summary: a role line, brand and model, an optional serial number,
        /// then the RTK link details chosen by RTKSettings.RTKDevice.
        /// </summary>
        public string ConnectionData(string sBrand, string sModel, string sSN)
        {
            string sConnectionData;

            if(InstrumentType == InstrumentType.itGPSRover)
                sConnectionData = Language.LngString(1322)+ Common.CR; //"Rover GPS"
            else if(InstrumentType == InstrumentType.itGPSBase)
                sConnectionData = Language.LngString(1375) + Common.CR;//"Base GPS"
            else
                sConnectionData = "";

            sConnectionData += Language.LngString(646) + " = " + sBrand + ", " + Language.LngString(644) + " = " + sModel + Common.CR;

            // An empty serial number leaves out the serial line; for example, "" adds nothing,
            // while "1234" adds one line.
            if (sSN.Length > 0)
                sConnectionData += Language.LngString(642) + " = " + sSN + Common.CR;

            if (RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal || RTKSettings.RTKDevice == RTKDevice.rtkGPRSExternal)
            {
                sConnectionData += Language.LngString(2222); //"Connect Via GPRS to NTRIP Caster : "
                sConnectionData += Language.LngString(2232) + " = " + RTKSettings.NTRIPServer.Name + Common.CR;//"Caster"
                sConnectionData += Language.LngString(2228) + " = " + RTKSettings.CurrentMountpoint + Common.CR;//"Mountpoint"
                sConnectionData += Language.LngString(2231) + " = " + RTKSettings.NTRIPServer.UserID + Common.CR;//"User ID"
                sConnectionData += Language.LngString(2341) + " = " + RTKSettings.MessageType.ToString() + Common.CR;//"Message type"

                // Only the internal GPRS device also names the provider, without a trailing line
                // break.
                if (RTKSettings.RTKDevice == RTKDevice.rtkGPRSInternal)
                    sConnectionData += Language.LngString(2233) + " = " + RTKSettings.Provider.Name;//"GPRS Provider"
            }
            else if (RTKSettings.RTKDevice == RTKDevice.rtkRadioInternal)
            {
                sConnectionData += Language.LngString(2226);// External modem Via Radio : ";

                sConnectionData += Language.LngString(1299) + " = " + RTKSettings.RadioChannel.ToString();//"Channel"
            }
            else
                sConnectionData += Language.LngString(2227);// "Via Cable";

            return sConnectionData;
        }
        public void ResetModified()
        {
            AntennaSettings.Modified = false;
        }
        public void UpdateProfile()
        {
            // Only a modified antenna triggers the callback, and only when one is assigned.
            if (AntennaSettings.Modified)
            {
                if (ProcUpdateProfile != null)
                    ProcUpdateProfile(this);
            }
        }
        public void SetSmartPoleH(double dH)
        {
            // Antenna height is the entered pole height plus the offset for the current pole type;
            // for example, 2.0 with an offset of 0.1 gives 2.1.
            AntennaSettings.Height = dH + GetPoleOffseByType(AntennaSettings.PoleType);
        }
    }
}
