using System;
using System.Collections.Generic;
using System.Globalization;

using MIRITIA.Core;
using MIRITIA.Instruments.GPS;

namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// Firmware part of the receiver driver (UpdateFirmware calls it): the firmware files on the
    /// receiver's SD card, the battery charge checked before an upload, and the upload of one of
    /// them into the receiver's system.
    /// </summary>
    public partial class ZalnolixZenithReceiver : GPS_Nmea
    {
        /// <summary>
        /// The answer is "!OK,!tag,count" followed by name, size in bytes, date (ddMMyyyy) and time
        /// (HHmmss) of each file. False when the receiver gave no such answer.
        /// </summary>
        public override bool GetFirmwareFilesListIntoSD(List<FirmwareFileInfo> lst)
        {
            lst.Clear();
            string sAnswer;
            if (!SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngFirmwareList), out sAnswer))
                return false;
            string[] v = sAnswer.Split(',');
            if (v.Length < 3 || v[0] != "!OK")
                return false;
            int iCount = StringConverter.StringToInt(v[2]);
            for (int i = 0; i < iCount && v.Length >= 7 + i * 4; i++)
            {
                DateTime dt;
                DateTime.TryParseExact(v[5 + i * 4] + v[6 + i * 4], "ddMMyyyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
                lst.Add(new FirmwareFileInfo(v[3 + i * 4], dt, StringConverter.StringToInt(v[4 + i * 4])));
            }
            return true;
        }

        /// <summary>
        /// The charge in percent of battery A, asked from the receiver ("!OK,!tag,level"); without
        /// that answer, the level last stored.
        /// </summary>
        public override bool GetBatteryLevel(out byte iLevel)
        {
            string sAnswer;
            bool bError = !SendQuery(Utils.GetPlatformLanguageTag(TLngTags.lngQueryBattery), out sAnswer);
            string[] v = sAnswer.Split(',');
            bError = bError || v.Length < 3 || v[0] != "!OK";
            int iLevelA = bError ? 0 : StringConverter.StringToInt(v[2], out bError);
            if (bError)
                return base.GetBatteryLevel(out iLevel);
            SetBatteryLevel(iLevelA, -1);
            iLevel = (byte)iLevelA;
            return true;
        }

        /// <summary>
        /// The receiver loads the file from its SD card and restarts; the upload is accepted when it
        /// answers without FAILED (each answer counts as one step of the upload).
        /// </summary>
        public override bool UploadFirmwareIntoSystem(string sFileName)
        {
            SetTimeoutTemporary(600);
            bool bOk = SendSetting(Utils.GetPlatformLanguageTag(TLngTags.lngFirmwareUpload) + sFileName);
            ResetTimeout();
            if (bOk)
                UploadingFirmware();
            return bOk;
        }
    }
}
