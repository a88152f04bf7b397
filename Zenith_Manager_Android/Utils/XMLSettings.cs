/*
 * Exposes the application's persisted preferences as typed C# properties over an XML settings
 * store inherited from XMLSettingsFile: connection choices, display formatting, NMEA output
 * selections, static survey values and GPRS external details. Each property pairs one key constant
 * with a getter and a setter. The getter calls the base class's GetIntValue, GetStringValue or
 * GetBoolValue with a fixed default, and the setter calls the matching Set method under the same
 * key. The class keeps no fields beyond those constants, so every read and write goes straight
 * through the base object built by the constructor. Enum-typed settings are stored as their
 * integer values and cast back on read.
 */
using System;
using System.Text;
using MIRITIA;
using MIRITIA.Core;


namespace Zenith_Manager_Android.Utils
{
    public class XMLSettings : XMLSettingsFile
    {
        // File name where settings are stored
        public const string FileName = "Settings.xml";

        // node and component names
        private const String LAST_CONNECTION = "LastConnection";
        /// <summary>
        /// Each string below is the name a value is stored under. A property's getter and setter
        /// must use the same constant. Changing a string leaves values already stored under the old
        /// name unreachable through that property.
        /// </summary>
        private const String LAST_COM = "LastCOMUsed";
        private const String LAST_BTADDRRESS = "LastBTAddressUsed";
        private const String LAST_PATH= "LastPathUsed";
        private const String LAST_RECEIVER_MODEL = "LastReceiverModel";
        private const string VIEW_CONSOLE = "ViewConsole";
        private const String LOGDATAPANEL_AUTOSCROLL = "LogDataPanelAutoscroll";
        private const string AUTOCONNECT = "AutoConnect";
        private const String LOGDATAPANEL_HEIGHT = "LogDataPanelHeight";
        private const String LOGDATAPANEL_VISIBLE = "LogDataPanelVisible";
        private const String UNITS_DISTANCE = "UnitsDistance";
        private const String DIGITS_DISTANCE = "DigitsDistance";
        private const String DIGITS_HEIGHT = "DigitsHeight";
        private const String DIGITS_LATLONG = "DigitsLatLong";
        private const String FORMAT_LATLONG = "FormatLatLong";
        private const String NMEA_PORT = "NMEAPort";
        private const String NMEA_BAUDRATE = "NMEABaudRate";
        private const String NMEA_GGA = "NMEAGGA";
        private const String NMEA_GLL = "NMEAGLL";
        private const String NMEA_GSA = "NMEAGSA";
        private const String NMEA_GSV = "NMEAGSV";
        private const String NMEA_RMC = "NMEARMC";
        private const String NMEA_GST = "NMEAGST";
        private const String NMEA_ZDA = "NMEAZDA";
        private const String NMEA_VTG = "NMEAVTG";
        private const string STATICSURVEY_LOGFILE = "StaticSurveyLogFile"; //Ascii static survey raw file
        private const string STATICSURVEY_OCCUPATIONTIME = "StaticSurveyOccupationTime";
        private const String NMEA_WRITE = "NMEAFileWrite";
        private const String NMEA_FILENAME = "NMEAFileName";
        private const string GPRSEXT_IP = "GPRSExtIp";
        private const string GPRSEXT_PORT = "GPRSExtPort";
        private const string GPRSEXT_USERID = "GPRSExtUserId";
        private const string GPRSEXT_PASSWORD = "GPRSExtPassword";
        private const string GPRSEXT_MOUNTPOINT = "GPRSExtMountpoint";

        /// <summary>
        /// Hands the file name, title and auto-save flag to XMLSettingsFile unchanged and adds no
        /// setup of its own. A caller that omits the optional arguments passes an empty title and
        /// AutoSave true.
        /// </summary>
        public XMLSettings(string XMLFileName, string XMLTitle = "", bool AutoSave = true) :
            base(XMLFileName, XMLTitle, AutoSave) 
        {
	    }


        /// <summary>
        /// The setter stores the PortType as its int value, and the getter casts it back with no
        /// range check. A stored number that matches no PortType member still comes back as a
        /// PortType holding that number. The default handed to the reader is 0 cast to PortType.
        /// </summary>
        public MIRITIA.Communication.PortType LastConnection
        {
            get
            {
                return (MIRITIA.Communication.PortType)this.GetIntValue(LAST_CONNECTION, 0);
            }
            set
            {
                this.SetIntValue(LAST_CONNECTION, (int)value);
            }
        }

        /// <summary>
        /// The setter writes the text exactly as given. No format check of the port name happens
        /// here, so any validation belongs to the caller.
        /// </summary>
        public string LastCOM
        {
            get
            {
                return this.GetStringValue(LAST_COM, "");
            }
            set
            {
                this.SetStringValue(LAST_COM, value);
            }
        }

        /// <summary>
        /// Like LastCOM, this is a plain string with an empty-string default. No address format is
        /// enforced when it is stored.
        /// </summary>
        public string LastBTAddress
        {
            get
            {
                return this.GetStringValue(LAST_BTADDRRESS, "");
            }
            set
            {
                this.SetStringValue(LAST_BTADDRRESS, value);
            }
        }
        
        public string LastPath
        {
            get
            {
                return this.GetStringValue(LAST_PATH , "");
            }
            set
            {
                this.SetStringValue(LAST_PATH, value);
            }
        }

        /// <summary>
        /// Stored as a raw int rather than an enum, so no cast is involved. Whatever number the
        /// caller writes is read back unchanged.
        /// </summary>
        public int LastReceiverModel
        {
            get
            {
                return this.GetIntValue(LAST_RECEIVER_MODEL, 0);
            }
            set
            {
                this.SetIntValue(LAST_RECEIVER_MODEL, value);
            }
        }

        /// <summary>
        /// The property name differs from its key: the value lives under "ViewConsole", so a search
        /// of the XML for "ConsoleVisible" finds nothing. Its default is true.
        /// </summary>
        public bool ConsoleVisible
        {
            get
            {
                return this.GetBoolValue(VIEW_CONSOLE, true);
            }
            set
            {
                this.SetBoolValue(VIEW_CONSOLE, value);
            }
        }

        /// <summary>
        /// Defaults to true, while the neighbouring LogDataPanelVisible defaults to false.
        /// </summary>
        public bool LogDataPanelAutoscroll
        {
            get
            {
                return this.GetBoolValue(LOGDATAPANEL_AUTOSCROLL, true);
            }
            set
            {
                this.SetBoolValue(LOGDATAPANEL_AUTOSCROLL, value);
            }
        }

        /// <summary>
        /// Defaults to false, so automatic connection stays off until something writes true.
        /// </summary>
        public bool AutoConnect 
        {
            get
            {
                return this.GetBoolValue(AUTOCONNECT, false);
            }
            set
            {
                this.SetBoolValue(AUTOCONNECT, value);
            }
        }
        
        /// <summary>
        /// The default is 150. The setter accepts any int without clamping, so zero or a negative
        /// height is stored and returned as written.
        /// </summary>
        public int LogDataPanelHeight
        {
            get
            {
                return this.GetIntValue(LOGDATAPANEL_HEIGHT, 150);
            }
            set
            {
                this.SetIntValue(LOGDATAPANEL_HEIGHT, value);
            }
        }

        public bool LogDataPanelVisible
        {
            get
            {
                return this.GetBoolValue(LOGDATAPANEL_VISIBLE, false);
            }
            set
            {
                this.SetBoolValue(LOGDATAPANEL_VISIBLE, value);
            }
        }

        /// <summary>
        /// Uses the same int-to-enum round trip as LastConnection, with 0 as the default. A stored
        /// value outside the DistanceUnits members is cast through without any check.
        /// </summary>
        public MIRITIA.Core.DistanceUnits UnitsDistance
        {
            get
            {
                return (MIRITIA.Core.DistanceUnits)this.GetIntValue(UNITS_DISTANCE, 0);
            }
            set
            {
                this.SetIntValue(UNITS_DISTANCE, (int)value);
            }
        }

        /// <summary>
        /// DigitsDistance and DigitsHeight both default to 3. Neither setter bounds-checks, so any
        /// int written here is read back unchanged.
        /// </summary>
        public int DigitsDistance
        {
            get
            {
                return this.GetIntValue(DIGITS_DISTANCE, 3);
            }
            set
            {
                this.SetIntValue(DIGITS_DISTANCE, value);
            }
        }

        public int DigitsHeight
        {
            get
            {
                return this.GetIntValue(DIGITS_HEIGHT, 3);
            }
            set
            {
                this.SetIntValue(DIGITS_HEIGHT, value);
            }
        }

        /// <summary>
        /// The default passed is 3, cast to AngleType. Which member that is depends on the enum
        /// definition, not on this class.
        /// </summary>
        public MIRITIA.Core.AngleType FormatLatLong
        {
            get
            {
                return (MIRITIA.Core.AngleType)this.GetIntValue(FORMAT_LATLONG, 3);
            }
            set
            {
                this.SetIntValue(FORMAT_LATLONG, (int)value);
            }
        }

        /// <summary>
        /// Defaults to 4, one more than the distance and height digit defaults.
        /// </summary>
        public int DigitsLatLong
        {
            get
            {
                return this.GetIntValue(DIGITS_LATLONG, 4);
            }
            set
            {
                this.SetIntValue(DIGITS_LATLONG, value);
            }
        }

        public int NMEAPort
        {
            get
            {
                return this.GetIntValue(NMEA_PORT, 0);
            }
            set
            {
                this.SetIntValue(NMEA_PORT, value);
            }
        }

        /// <summary>
        /// Stored as a plain int with a default of 4. This class does no mapping between that
        /// number and any serial setting.
        /// </summary>
        public int NMEABaudRate
        {
            get
            {
                return this.GetIntValue(NMEA_BAUDRATE, 4);
            }
            set
            {
                this.SetIntValue(NMEA_BAUDRATE, value);
            }
        }

        /// <summary>
        /// Each NMEA sentence setting carries its own default: GGA 4, GSA and GSV 2, and GLL, RMC,
        /// GST, ZDA and VTG 0. Nothing shares these values, so a new sentence property needs its
        /// default written out explicitly.
        /// </summary>
        public int NMEAGGA
        {
            get
            {
                return this.GetIntValue(NMEA_GGA, 4);
            }
            set
            {
                this.SetIntValue(NMEA_GGA, value);
            }
        }

        public int NMEAGLL
        {
            get
            {
                return this.GetIntValue(NMEA_GLL, 0);
            }
            set
            {
                this.SetIntValue(NMEA_GLL, value);
            }
        }

        public int NMEAGSA
        {
            get
            {
                return this.GetIntValue(NMEA_GSA, 2);
            }
            set
            {
                this.SetIntValue(NMEA_GSA, value);
            }
        }

        public int NMEAGSV
        {
            get
            {
                return this.GetIntValue(NMEA_GSV, 2);
            }
            set
            {
                this.SetIntValue(NMEA_GSV, value);
            }
        }

        public int NMEARMC
        {
            get
            {
                return this.GetIntValue(NMEA_RMC, 0);
            }
            set
            {
                this.SetIntValue(NMEA_RMC, value);
            }
        }

        public int NMEAGST
        {
            get
            {
                return this.GetIntValue(NMEA_GST, 0);
            }
            set
            {
                this.SetIntValue(NMEA_GST, value);
            }
        }

        public int NMEAZDA
        {
            get
            {
                return this.GetIntValue(NMEA_ZDA, 0);
            }
            set
            {
                this.SetIntValue(NMEA_ZDA, value);
            }
        }

        public int NMEAVTG
        {
            get
            {
                return this.GetIntValue(NMEA_VTG, 0);
            }
            set
            {
                this.SetIntValue(NMEA_VTG, value);
            }
        }

        /// <summary>
        /// For Ascii rover static survey
        /// </summary>
        public string StaticSurveyLogFile
        {
            get
            {
                return this.GetStringValue(STATICSURVEY_LOGFILE, "");
            }
            set
            {
                this.SetStringValue(STATICSURVEY_LOGFILE, value);
            }
        }

        /// <summary>
        /// For Ascii rover static survey
        /// </summary>
        public int StaticSurveyOccupationTime
        {
            // The default occupation time is 1, not 0. Setting it to 0 or a negative number is
            // still stored as given.
            get
            {
                return this.GetIntValue(STATICSURVEY_OCCUPATIONTIME, 1);
            }
            set
            {
                this.SetIntValue(STATICSURVEY_OCCUPATIONTIME, value);
            }
        }

        /// <summary>
        /// NMEAFileWrite and NMEAFileName use independent keys, and nothing here links them. A true
        /// flag can therefore sit alongside an empty file name.
        /// </summary>
        public bool NMEAFileWrite
        {
            get
            {
                return this.GetBoolValue(NMEA_WRITE, false);
            }
            set
            {
                this.SetBoolValue(NMEA_WRITE, value);
            }
        }

        public string NMEAFileName
        {
            get
            {
                return this.GetStringValue(NMEA_FILENAME, "");
            }
            set
            {
                this.SetStringValue(NMEA_FILENAME, value);
            }
        }

        /// <summary>
        /// Every GPRS external setting is a string, the port included. That means no numeric
        /// parsing or range check happens here, and any text round-trips; converting the port to a
        /// number falls to the code that uses it.
        /// </summary>
        public string GPRSExternalIP
        {
            get
            {
                return this.GetStringValue(GPRSEXT_IP, "");
            }
            set
            {
                this.SetStringValue(GPRSEXT_IP, value);
            }
        }

        public string GPRSExternalPort
        {
            get
            {
                return this.GetStringValue(GPRSEXT_PORT, "");
            }
            set
            {
                this.SetStringValue(GPRSEXT_PORT, value);
            }
        }
        public string GPRSExternalUserId
        {
            get
            {
                return this.GetStringValue(GPRSEXT_USERID, "");
            }
            set
            {
                this.SetStringValue(GPRSEXT_USERID, value);
            }
        }
        /// <summary>
        /// Stored through the same SetStringValue call as the other text settings. This class
        /// applies no transformation before writing.
        /// </summary>
        public string GPRSExternalPassword
        {
            get
            {
                return this.GetStringValue(GPRSEXT_PASSWORD, "");
            }
            set
            {
                this.SetStringValue(GPRSEXT_PASSWORD, value);
            }
        }
        /// <summary>
        /// Like the other GPRS strings, this one defaults to empty and is written back exactly as
        /// given.
        /// </summary>
        public string GPRSExternalMountpoint
        {
            get
            {
                return this.GetStringValue(GPRSEXT_MOUNTPOINT, "");
            }
            set
            {
                this.SetStringValue(GPRSEXT_MOUNTPOINT, value);
            }
        }
    }
}
