namespace Zenith_Manager_Android.GPS
{
    /// <summary>
    /// Tags of the receiver's hidden command texts (the language tables that hold them are not
    /// part of this build).
    /// </summary>
    public enum TLngTags
    {
        lngZero,
        lngOne,
        lngComma,
        lngDoubleQuotationMark,
        lngStringConvertFormat,
        lngContDataType,
        lngRinexData,
        lngMedia,
        lngQueryLog,
        lngRIConvert,
        lngRIName,
        lngRI304MaxFilesPerDay,
        lngStreamStopRinex,
        lngStreamStopRinex2,
        lngSubscribeNavBase,
        lngNtripPortSet,
        lngPntMarker,
        lngPntHt,
        lngPntLogStart,
        lngPntLogEnd,
        lngPntLogStop,
        lngPttList,
        lngPttDelete,
        lngPttGet,
        lngTransferType,
        lngRTKDisconnect,
        lngPowerDown,
        lngQueryReceiverInfo,
        lngQueryAntennaHeight,
        lngNMEAOutput,
        lngAntennaSet,
        lngAntennaList,
        lngFirmwareList,
        lngFirmwareUpload,
        lngQueryBattery,
        lngStreamStart,
        lngLoggingRate,
    }

    public static class Utils
    {
        /// <summary>
        /// The text of a tag is a placeholder built from the tag's number alone, as
        /// ResourceStrings.ReadPrefixedString does for an index.
        /// </summary>
        public static string GetPlatformLanguageTag(TLngTags tag)
        {
            return "#" + ((int)tag).ToString("X6");
        }
    }
}
