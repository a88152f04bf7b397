// Text tables of other versions of the program that the files call and that stand nowhere in
// the tree. Their text is not known: each member returns its own name, and a lookup by number
// returns that number; no text is made up. Keys that the callers pass between screens meet the
// keys that the other side uses.
using System;

namespace Zenith_Manager_Android
{
    public partial class Resource
    {
        public class Strings
        {
            public const string accept = "accept";
            public const string cancel = "cancel";
            public const string gpsSettings_RadioChannelUnaviable = "gpsSettings_RadioChannelUnaviable";
            public const string gpsSettings_RadioFreeWaveType = "gpsSettings_RadioFreeWaveType";
            public const string gpsSettings_RadioGraniteType = "gpsSettings_RadioGraniteType";
            public const string gpsSettings_RadioMicrohardType = "gpsSettings_RadioMicrohardType";
            public const string gpsSettings_RadioPacificCrestType = "gpsSettings_RadioPacificCrestType";
            public const string gpsSettings_RadioPowerHigh = "gpsSettings_RadioPowerHigh";
            public const string gpsSettings_RadioPowerLow = "gpsSettings_RadioPowerLow";
            public const string gpsSettings_RadioPowerMedium = "gpsSettings_RadioPowerMedium";
            public const string gpsSettings_RadioRealTimeType = "gpsSettings_RadioRealTimeType";
            public const string gpsSettings_RadioSATEL3ASType = "gpsSettings_RadioSATEL3ASType";
            public const string gpsSettings_RadioSpacingMedium = "gpsSettings_RadioSpacingMedium";
            public const string gpsSettings_RadioSpacingNarrow = "gpsSettings_RadioSpacingNarrow";
            public const string gpsSettings_RadioSpacingNormal = "gpsSettings_RadioSpacingNormal";
            public const string gpsSettings_RadioTimeMasterType = "gpsSettings_RadioTimeMasterType";
            public const string gpsSettings_RadioZenithPlusType = "gpsSettings_RadioZenithPlusType";
            public const string passw_title = "passw_title";
        }
    }

    public static class TextExtensions
    {
        /// <summary>
        /// The text followed by a colon, as a caption before its value.
        /// </summary>
        public static string WithColon(this string text)
        {
            return text + ":";
        }
    }

    public static class Rsc
    {
        public const string BaseGPSCurrentPositionErrorPPsolution = "BaseGPSCurrentPositionErrorPPsolution";
        public const string BaseGPSUseCurrentPOsition = "BaseGPSUseCurrentPOsition";
        public const string ConfigBaseFile = "ConfigBaseFile";
        public const string ConfigBaseLogPP = "ConfigBaseLogPP";
        public const string ConfigFreeSpace = "ConfigFreeSpace";
        public const string ConfigLoggingRate = "ConfigLoggingRate";
        public const string ConfigPostProcess = "ConfigPostProcess";
        public const string EllipsoidHeight = "EllipsoidHeight";
        public const string LogDataRate1 = "LogDataRate1";
        public const string LogDataRate10 = "LogDataRate10";
        public const string LogDataRate120 = "LogDataRate120";
        public const string LogDataRate15 = "LogDataRate15";
        public const string LogDataRate30 = "LogDataRate30";
        public const string LogDataRate300 = "LogDataRate300";
        public const string LogDataRate3600 = "LogDataRate3600";
        public const string LogDataRate5 = "LogDataRate5";
        public const string LogDataRate60 = "LogDataRate60";
        public const string LogDataRate900 = "LogDataRate900";
        public const string LogSatRawDataFileTypeNone = "LogSatRawDataFileTypeNone";
        public const string LogSatRawDataFileTypeRINEX2 = "LogSatRawDataFileTypeRINEX2";
        public const string LogSatRawDataFileTypeRINEX3 = "LogSatRawDataFileTypeRINEX3";
        public const string LogSatRawDataFileTypeRINEX304 = "LogSatRawDataFileTypeRINEX304";
        public const string PositionLatitude = "PositionLatitude";
        public const string PositionLongitude = "PositionLongitude";
    }

    public static class Texts
    {
        public static string GetString(string name)
        {
            return name;
        }
    }

    public static class Literal
    {
        public const string CAPTION_CLOSE = "CAPTION_CLOSE";
        public const string PARAM_CALL_ACT = "PARAM_CALL_ACT";
        public const string RESULT_CODE_SUCCESS = "RESULT_CODE_SUCCESS";
    }
}

namespace MIRITIA.Language
{
    public class Strings : Zenith_Manager_Android.Resource.Strings
    {
        public const string ActionDescCancel = "ActionDescCancel";
        public const string ActionDescDelete = "ActionDescDelete";
        public const string ActionDescExtract = "ActionDescExtract";
        public const string ActionDescOk = "ActionDescOk";
        public const string DataFileSource = "DataFileSource";
        public const string DataFileSourceLocal = "DataFileSourceLocal";
        public const string DataFileSourceReceiver = "DataFileSourceReceiver";
        public const string DeleteMultiFilesQuestion = "DeleteMultiFilesQuestion";
        public const string DeleteSingleFileQuestion = "DeleteSingleFileQuestion";
        public const string DeleteSingleFilesQuestion = "DeleteSingleFilesQuestion";
        public const string ExtractErrorMsg = "ExtractErrorMsg";
        public const string ExtractErrorTitle = "ExtractErrorTitle";
        public const string KFMHint = "KFMHint";
        public const string MenuClearSelection = "MenuClearSelection";
        public const string MenuDeleteMulti = "MenuDeleteMulti";
        public const string MenuSelect = "MenuSelect";
        public const string MenuSelectAll = "MenuSelectAll";
        public const string MenuSort = "MenuSort";
        public const string RawFileManager = "RawFileManager";
        public const string RawFilesSavedMsg = "RawFilesSavedMsg";
        public const string RawFilesSavedTitle = "RawFilesSavedTitle";
        public const string WaitDialogMsgExractingFiles = "WaitDialogMsgExractingFiles";
        public const string WaitDialogMsgSearchingFiles = "WaitDialogMsgSearchingFiles";
    }
}

namespace MIRITIA.Localization
{
    public static class Localization
    {
        public const string CAPTION_PARAM_HANTENNA = Zenith_Manager_Android.Activities.CalcHeightGPSBase.PARAM_HANTENNA;
        public const string CAPTION_BTN_EXIT = "CAPTION_BTN_EXIT";
        public const string CAPTION_F_CALCSURVEYHEIGHTGPS = "CAPTION_F_CALCSURVEYHEIGHTGPS";
        public const string CAPTION_LBLHEIGHT_OBL = "CAPTION_LBLHEIGHT_OBL";
        public const string CAPTION_PEHANTENNA_OBL = "CAPTION_PEHANTENNA_OBL";
        public const string CAPTION_PEHEIGHT_OBL = "CAPTION_PEHEIGHT_OBL";
        public const string CAPTION_PELSD_OBL = "CAPTION_PELSD_OBL";
    }
}

namespace MIRITIA.Constants
{
    public static class K
    {
        public static class ExtrasID
        {
            public const string IS_NEW = Zenith_Manager_Android.Configuration.NewProvider.PARAM_PROVIDER_NEW;
            public const string ITEMINDEX = Zenith_Manager_Android.Configuration.NewProvider.PARAM_PROVIDER_INDEX;
            public const string SERIALIZABLE_DATA = Zenith_Manager_Android.Configuration.NewProvider.PARAM_PROVIDER_OBJ;
        }
    }
}

namespace Zenith_manager_Android.Profile
{
    public static class Language
    {
        public static string LngString(int index)
        {
            return "LngString" + index.ToString();
        }
    }
}

namespace MIRITIA
{
    public partial class LanguageManager
    {
        public static LanguageStrings Current = new LanguageStrings();
    }

    public class LanguageStrings
    {
        public string asLabel877 { get { return "asLabel877"; } }
        public string asMessage413 { get { return "asMessage413"; } }
        public string asMessage6509 { get { return "asMessage6509"; } }
        public string asMessage6510 { get { return "asMessage6510"; } }
        public string asMessage6524 { get { return "asMessage6524"; } }
    }
}
