/*
 * Maps integer instrument IDs to brand and model strings and groups some IDs into product series.
 * GetBrandAndModel walks an if chain over the ID fields and returns the first matching brand/model
 * pair, or two empty strings. IsZenith35Series, IsZenith25Series and IsZoom8090Series test
 * membership in fixed ID sets. GetAntennaOffsetParams returns a token pair for the GPS IDs it
 * recognises. Every member is static, and the string tables are protected, so other classes reach
 * the names only through GetBrandAndModel.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zenith_Manager_Android.Instruments
{
    public class InstrumentsProfilesConsts
    {
        /// <summary>
        /// Does nothing; every member is static, so no instance is needed.
        /// </summary>
        public InstrumentsProfilesConsts()
        {
        }
 
        /// <summary>
        /// Brand names returned as sBrand by GetBrandAndModel. BRAND_TPSMANUAL has the same text as
        /// MODEL_TPS_MANUAL, so ID 105 returns "Manual" twice.
        /// </summary>
        protected static string BRAND_NMEA = "NMEA";
        protected static string BRAND_ZALNOLIX = "Zalnolix";
        protected static string BRAND_ALRINOR = "Alrinor";
        protected static string BRAND_PENTAX = "Pentax";
        protected static string BRAND_PREXISO = "Prexiso";
        protected static string BRAND_TPSMANUAL = "Manual";
        protected static string BRAND_NIKON = "Nikon";
        protected static string BRAND_SOKKIA = "Sokkia";
        protected static string BRAND_TRIMBLE = "Trimble";
        protected static string BRAND_GEODIMETER = "Geodimeter";
        protected static string BRAND_TOPCON = "Topcon";
        protected static string BRAND_ESOUNDER_SIMULATION = "eSerial";
        protected static string BRAND_OHMEX = "Ohmex";
        protected static string BRAND_EZICAT = "Radiodetection";
        protected static string BRAND_BOSCH = "Bosch Blaupunkt";
        protected static string BRAND_STONEX = "Stonex";
        protected static string BRAND_HITARGET = "Hitarget";

        /// <summary>
        /// Model names returned as sModel. A model string alone does not identify an entry:
        /// "Simulation", "Standard" and "Basic" each appear under two brands, so callers need the
        /// brand as well.
        /// </summary>
        protected static string MODEL_GPS_NMEA_GENERIC = "Generic";
        protected static string MODEL_GPS_NMEA_SIMULATION = "Simulation";
        protected static string MODEL_GPS_NMEA_GPSHW = "GPSHW";
        /// <summary>
        /// GetBrandAndModel returns this model with BRAND_ZALNOLIX for ID_GPS_PREXISO_GNSS (102);
        /// no other ID maps to it.
        /// </summary>
        protected static string MODEL_GPS_ZALNOLIX_ZENITH20 = "Zenith 20 / 35 / 3D";
        protected static string MODEL_GPS_ZALNOLIX_ZENITH15 = "Zenith 15";
        protected static string MODEL_GPS_ZALNOLIX_ZENITH25 = "Zenith 25 Pro";
        protected static string MODEL_GPS_ZALNOLIX_ZENITH35 = "Zenith 35 Pro";
        protected static string MODEL_GPS_ZALNOLIX_ZENITH35PRO = "Zenith 35 Pro GPS";
        protected static string MODEL_GPS_PREXISO_GNSS = "Geotracer.Net";
        protected static string MODEL_GPS_STONEX_S10 = "S10 GPS Receiver";
        protected static string MODEL_GPS_HITARGET_QBOX8 = "iQBOX8 GNSS";

        protected static string MODEL_TPS_MANUAL = "Manual";
        protected static string MODEL_TPS_ZALNOLIX_ZTS600 = "Zoom TTL / Zro 60 / 600 TCS";
        protected static string MODEL_TPS_ZALNOLIX_ZIPP20 = "Zipp 20 TCS";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM2030 = "Zoom 20 / 30 TTL";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM40 = "Zoom TTL";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM2550 = "Zoom 25 / 35 / 40 / 50 / 70 TCS";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM80 = "Zoom 80 TTL";
        /// <summary>
        /// The IDs of both BT-LR variants (125, 139) are in IsZoom8090Series, together with 113 and
        /// 138.
        /// </summary>
        protected static string MODEL_TPS_ZALNOLIX_ZOOM80BTLR = "Zoom 80 BT-LR";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM90 = "Zoom TTL/BTL";
        protected static string MODEL_TPS_ZALNOLIX_ZOOM90BTLR = "Zoom TTL/BT-LR";

        /// <summary>
        /// Each Alrinor TPS model is chosen by its own Alrinor ID; for example,
        /// ID_TPS_ALRINOR_GEOCOM_1200 (114) yields MODEL_TPS_ALRINOR_1200.
        /// </summary>
        protected static string MODEL_TPS_ALRINOR_FLEXLINE = "TPS400, 700";
        protected static string MODEL_TPS_ALRINOR_FLEXLINEPLUS = "TPS400, 700, 1100 ... / TCR";
        protected static string MODEL_TPS_ALRINOR_GEOCOM = "TCA 2003 ... TCRA 1205 ...";
        protected static string MODEL_TPS_ALRINOR_GSIONLINE = "TPS200, 300";
        protected static string MODEL_TPS_ALRINOR_GEOCOMAUTO = "Lazer-Alignment";
        protected static string MODEL_TPS_ALRINOR_1200 = "TPS1205, 1200, 1800";

        protected static string MODEL_TPS_SOKKIA_BASIC = "Basic";
        protected static string MODEL_TPS_SOKKIA_SET = "SET Series with SDR";

        /// <summary>
        /// Same text as MODEL_TPS_TOPCON_GTS; only the brand tells them apart (Nikon for ID 128,
        /// Topcon for ID 123).
        /// </summary>
        protected static string MODEL_TPS_NIKON = "Standard";
        
        protected static string MODEL_TPS_TRIMBLE_3600 = "TrimbleTS";
        protected static string MODEL_TPS_TRIMBLE_5600 = "Trimble5600";

        protected static string MODEL_TPS_GEODIMETER_600 = "600 27X";

        protected static string MODEL_TPS_TOPCON_GTS = "Standard";
        protected static string MODEL_TPS_TOPCON_GPT = "GPT-7000";
        protected static string MODEL_TPS_TOPCON_GPT_MOTORIZED = "GPT-7000 (motorized)";
        /// <summary>
        /// Same text as MODEL_TPS_SOKKIA_BASIC; ID 124 returns it with BRAND_PENTAX, and ID 111
        /// returns it with BRAND_SOKKIA.
        /// </summary>
        protected static string MODEL_TPS_PENTAX_BASIC = "Basic";
        /// <summary>
        /// LASERDISTO models: IDs 120 and 142 return BRAND_ALRINOR with these two names, and ID 144
        /// returns BRAND_BOSCH with the GLM name.
        /// </summary>
        protected static string MODEL_LASERDISTO_ALRINOR_DISTO = "Disto";
        protected static string MODEL_LASERDISTO_ALRINOR_DISTO_BLE = "Disto with Bluetooth LE";
        protected static string MODEL_LASERDISTO_BOSCH_GLM = "GLM Series";

        protected static string MODEL_OHMEX_SONARMITE = "SonarMite";
        /// <summary>
        /// Same text as MODEL_GPS_NMEA_SIMULATION; ID 301 pairs it with BRAND_ESOUNDER_SIMULATION,
        /// and ID 101 pairs it with BRAND_NMEA.
        /// </summary>
        protected static string MODEL_ESOUNDER_SIMULATION = "Simulation";

        protected static string MODEL_LOCATOR_EZICAT = "EzicatPlus";

        /// <summary>
        /// These are static fields, not constants, so GetBrandAndModel cannot switch on them and
        /// uses an if chain. Values are out of numeric order here and skip numbers. All of them are
        /// distinct, and any new ID must stay distinct, because the first matching branch wins.
        /// </summary>
        public static int ID_GPS_NMEA_GENERIC = 100;
        public static int ID_GPS_NMEA_SIMULATION = 101;
        public static int ID_GPS_PREXISO_GNSS = 102;
        public static int ID_TPS_MANUAL = 105;
        public static int ID_TPS_ZALNOLIX_GEOCOM = 106;
        public static int ID_TPS_ALRINOR_GEOCOM = 107;
        public static int ID_TPS_ALRINOR_GSIONLINE = 108;
        public static int ID_TPS_SOKKIA_BASIC = 111;
        public static int ID_TPS_ALRINOR_FLEXLINEPLUS = 112;
        public static int ID_TPS_ZALNOLIX_ZOOM80 = 113;
        public static int ID_TPS_ALRINOR_GEOCOM_1200 = 114;
        public static int ID_TPS_ZALNOLIX_GSIONLINE = 115;
        public static int ID_TPS_SOKKIA_SET = 118;
        public static int ID_LASERDISTO_ALRINOR_DISTO = 120;
        public static int ID_LASERDISTO_ALRINOR_DISTO_BLE = 142;
        public static int ID_LASERDISTO_BOSCH_DISTO = 144;
        /// <summary>
        /// 121 lies between the LASERDISTO IDs 120 and 142, so neither the values nor their order
        /// group instruments by type.
        /// </summary>
        public static int ID_TPS_TRIMBLE_5600 = 121;
        public static int ID_TPS_GEODIMETER_600 = 122;
        public static int ID_TPS_TOPCON_GTS = 123;
        public static int ID_TPS_PENTAX_BASIC = 124;
        public static int ID_TPS_ZALNOLIX_ZOOM80_BTLR = 125;
        public static int ID_GPS_ZALNOLIX_ZENITH25 = 127;
        public static int ID_TPS_NIKON_STANDARD = 128;
        public static int ID_TPS_TRIMBLE_3600 = 129;
        public static int ID_TPS_ZALNOLIX_GEOCOM_ZOOM35 = 130;
        public static int ID_TPS_ALRINOR_GEOCOMAUTO = 133;
        public static int ID_TPS_ZALNOLIX_ZIPP20 = 136;
        public static int ID_TPS_ZALNOLIX_ZOOM90 = 138;
        public static int ID_TPS_ZALNOLIX_ZOOM90_BTLR = 139;
        public static int ID_GPS_ZALNOLIX_ZENITH35 = 140;
        public static int ID_TPS_TOPCON_GPT = 141;
        public static int ID_TPS_TOPCON_GPT_MOTORIZED = 143;
        /// <summary>
        /// The NMEA hardware entry uses 200, the ESOUNDER entries 300 and 301, and the locator 400,
        /// outside the 100–150 span of the other IDs.
        /// </summary>
        public static int ID_GPS_NMEA_GPSHW = 200;
        public static int ID_ESOUNDER_OHMEX_SONARMITE = 300;
        public static int ID_ESOUNDER_SIMULATION = 301;
        /// <summary>
        /// Of IDs 145–150, IsZenith35Series covers 145 and 147 and IsZenith25Series covers 146;
        /// 148, 149 and 150 are in no series set.
        /// </summary>
        public static int ID_GPS_ZALNOLIX_ZENITH35PRO = 145;
        public static int ID_GPS_ZALNOLIX_ZENITH15 = 146;
        public static int ID_GPS_STONEX_S10 = 147;
        public static int ID_GPS_HITARGET_QBOX8 = 148;
        public static int ID_TPS_ZALNOLIX_GEOCOM_ZOOM2550 = 149;
        public static int ID_TPS_ZALNOLIX_ZOOM40 = 150;

        public static int ID_LOCATOR_EZICAT = 400;

        /// <summary>
        /// Equals no ID above. For this value, GetBrandAndModel and GetAntennaOffsetParams return
        /// empty strings and every series test returns false.
        /// </summary>
        public static int NOT_DEFINED = -9999;

        /// <summary>
        /// True only for 140, 145 and 147, so the Stonex S10 counts with the Zenith 35 receivers.
        /// The same three IDs share the last branch of GetAntennaOffsetParams.
        /// </summary>
        public static bool IsZenith35Series(int iID)
        {
            return ((iID == ID_GPS_ZALNOLIX_ZENITH35) || (iID == ID_GPS_ZALNOLIX_ZENITH35PRO) || (iID == ID_GPS_STONEX_S10));
        }

        /// <summary>
        /// True only for 146 and 127, the IDs of the first branch of GetAntennaOffsetParams. ID 102
        /// is excluded even though it maps to a Zenith model name.
        /// </summary>
        public static bool IsZenith25Series(int iID)
        {
            return ((iID == ID_GPS_ZALNOLIX_ZENITH15) || (iID == ID_GPS_ZALNOLIX_ZENITH25));
        }

        /// <summary>
        /// True only for the four IDs 113, 125, 138 and 139; ID_TPS_ZALNOLIX_ZOOM40 (150) is not
        /// included.
        /// </summary>
        public static bool IsZoom8090Series(int iID)
        {
            return ((iID == ID_TPS_ZALNOLIX_ZOOM80) || (iID == ID_TPS_ZALNOLIX_ZOOM80_BTLR) || (iID == ID_TPS_ZALNOLIX_ZOOM90) || (iID == ID_TPS_ZALNOLIX_ZOOM90_BTLR));
        }

        /// <summary>
        /// Tests the ID against each field in turn, sets both out strings from the first branch
        /// that matches and returns at once. An unknown ID falls through to empty strings, not
        /// null. Example: 113 gives "Zalnolix" and "Zoom 80 TTL", and 999 gives "" and "".
        /// </summary>
        public static void GetBrandAndModel(int iID, out System.String sBrand, out System.String sModel)
        {
            // The three NMEA IDs share BRAND_NMEA and differ only in model.
            if (iID == ID_GPS_NMEA_GENERIC)
            {
                sBrand = BRAND_NMEA;
                sModel = MODEL_GPS_NMEA_GENERIC;
                return;
            }
            else if (iID == ID_GPS_NMEA_SIMULATION)
            {
                sBrand = BRAND_NMEA;
                sModel = MODEL_GPS_NMEA_SIMULATION;
                return;
            }
            else if (iID == ID_GPS_NMEA_GPSHW)
            {
                sBrand = BRAND_NMEA;
                sModel = MODEL_GPS_NMEA_GPSHW;
                return;
            }
            else if (iID == ID_GPS_PREXISO_GNSS)
            {
                // ID 102 returns the Zalnolix brand and Zenith 20 model, not the Prexiso strings.
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_GPS_ZALNOLIX_ZENITH20;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH15)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_GPS_ZALNOLIX_ZENITH15;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH25)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_GPS_ZALNOLIX_ZENITH25;
                return;
            }
            else if (iID == ID_TPS_MANUAL)
            {
                sBrand = BRAND_TPSMANUAL;
                sModel = MODEL_TPS_MANUAL;
                return;
            }
            else if (iID == ID_TPS_ZALNOLIX_GSIONLINE)
            {
                // The model follows the branch, not the ID name: 115 gives the ZTS600 string, and
                // 106 gives the Zoom 20/30 string.
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZTS600;
                return;
            }
            else if (iID == ID_TPS_ZALNOLIX_GEOCOM)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM2030;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ZALNOLIX_GEOCOM_ZOOM2550)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM2550;
                return;
            }
            else if (iID == ID_TPS_ZALNOLIX_ZIPP20)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZIPP20;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ZALNOLIX_ZOOM40)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM40;
                return;
            }
            else if (iID == ID_TPS_ZALNOLIX_ZOOM80)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM80;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ZALNOLIX_ZOOM80_BTLR) {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM80BTLR;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ZALNOLIX_ZOOM90)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM90;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ZALNOLIX_ZOOM90_BTLR)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_TPS_ZALNOLIX_ZOOM90BTLR;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH35)
            {
                // Branch order does not change any result, because every ID value is distinct.
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_GPS_ZALNOLIX_ZENITH35;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH35PRO)
            {
                sBrand = BRAND_ZALNOLIX;
                sModel = MODEL_GPS_ZALNOLIX_ZENITH35PRO;
                return;
            }
            else if (iID == ID_TPS_ALRINOR_GEOCOM)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_TPS_ALRINOR_GEOCOM;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ALRINOR_GEOCOMAUTO)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_TPS_ALRINOR_GEOCOMAUTO;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ALRINOR_FLEXLINEPLUS)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_TPS_ALRINOR_FLEXLINEPLUS;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_ALRINOR_GSIONLINE)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_TPS_ALRINOR_GSIONLINE;
                return;
            }
            else if (iID == ID_TPS_ALRINOR_GEOCOM_1200)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_TPS_ALRINOR_1200;
                return;
            }
            else if (iID == ID_TPS_SOKKIA_SET)
            {
                // The Sokkia, Nikon, Topcon, Pentax, Trimble and Geodimeter branches each pair one
                // brand with the model chosen by the ID.
                sBrand = BRAND_SOKKIA;
                sModel = MODEL_TPS_SOKKIA_SET;
                return;
            }
            else if (iID == ID_TPS_SOKKIA_BASIC)
            {
                sBrand = BRAND_SOKKIA;
                sModel = MODEL_TPS_SOKKIA_BASIC;
                return;
            }
            else if (iID == ID_TPS_NIKON_STANDARD)
            {
                sBrand = BRAND_NIKON;
                sModel = MODEL_TPS_NIKON;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_TOPCON_GTS)
            {
                sBrand = BRAND_TOPCON;
                sModel = MODEL_TPS_TOPCON_GTS;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_TOPCON_GPT)
            {
                sBrand = BRAND_TOPCON;
                sModel = MODEL_TPS_TOPCON_GPT;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_TOPCON_GPT_MOTORIZED)
            {
                sBrand = BRAND_TOPCON;
                sModel = MODEL_TPS_TOPCON_GPT_MOTORIZED;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_PENTAX_BASIC)
            {
                sBrand = BRAND_PENTAX;
                sModel = MODEL_TPS_PENTAX_BASIC;
                return;
            }
            else if (iID == ID_TPS_TRIMBLE_5600)
            {
                sBrand = BRAND_TRIMBLE;
                sModel = MODEL_TPS_TRIMBLE_5600;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_TPS_TRIMBLE_3600)
            {
                sBrand = BRAND_TRIMBLE;
                sModel = MODEL_TPS_TRIMBLE_3600;
                return;
            }
            else if (iID == ID_TPS_GEODIMETER_600)
            {
                sBrand = BRAND_GEODIMETER;
                sModel = MODEL_TPS_GEODIMETER_600;
                return;
            }
            else if (iID == ID_LASERDISTO_ALRINOR_DISTO)
            {
                // Of the three LASERDISTO IDs, only 144 switches the brand, to Bosch.
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_LASERDISTO_ALRINOR_DISTO;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_LASERDISTO_ALRINOR_DISTO_BLE)
            {
                sBrand = BRAND_ALRINOR;
                sModel = MODEL_LASERDISTO_ALRINOR_DISTO_BLE;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_LASERDISTO_BOSCH_DISTO)
            {
                sBrand = BRAND_BOSCH;
                sModel = MODEL_LASERDISTO_BOSCH_GLM;
                return;
            }
            else if (iID == ID_ESOUNDER_OHMEX_SONARMITE)
            {
                sBrand = BRAND_OHMEX;
                sModel = MODEL_OHMEX_SONARMITE;
                return;
            }
            else if (iID == ID_ESOUNDER_SIMULATION)
            {
                // ID 301 returns BRAND_ESOUNDER_SIMULATION, whose text is "eSerial".
                sBrand = BRAND_ESOUNDER_SIMULATION;
                sModel = MODEL_ESOUNDER_SIMULATION;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_LOCATOR_EZICAT)
            {
                sBrand = BRAND_EZICAT;
                sModel = MODEL_LOCATOR_EZICAT;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_STONEX_S10)
            {
                // Stonex and Hitarget keep their own brands, although 147 also counts in
                // IsZenith35Series.
                sBrand = BRAND_STONEX;
                sModel = MODEL_GPS_STONEX_S10;
                return;
            }
            else if (iID == InstrumentsProfilesConsts.ID_GPS_HITARGET_QBOX8)
            {
                sBrand = BRAND_HITARGET;
                sModel = MODEL_GPS_HITARGET_QBOX8;
                return;
            }
            // Reached only when no branch matched. Both out parameters must be set before
            // returning, so each gets an empty string.
            sBrand = "";
            sModel = "";
        }

        /// <summary>
        /// Returns a token pair for the recognised GPS IDs and empty strings for every other ID.
        /// Example: 145 gives "L1_PROBE__U" and "GEOTRACER", 127 gives "L1_PROBE__V" and
        /// "ZENITH25PRO", and 113 gives "" and "".
        /// </summary>
        public static void GetAntennaOffsetParams(int iID, out System.String sL1, out System.String sL2)
        {
            // Set first because the method ends without assigning them again; this way an
            // unmatched ID still leaves both out values empty.
            sL1 = "";
            sL2 = "";
            // Same IDs as IsZenith25Series.
            if ((iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH25) || (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH15))
            {
                sL1 = "L1_PROBE__V";
                sL2 = "ZENITH25PRO";
                return;
            }
            else if (iID == ID_GPS_PREXISO_GNSS)
            {
                // ID 102 gets the same pair as the Zenith 35 series below.
                sL1 = "L1_PROBE__U";
                sL2 = "GEOTRACER";
                return;
            }
            else if ((iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH35) || (iID == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH35PRO) || (iID == InstrumentsProfilesConsts.ID_GPS_STONEX_S10))
            {
                // Same IDs as IsZenith35Series, including the Stonex S10.
                sL1 = "L1_PROBE__U";
                sL2 = "GEOTRACER";
                return;
            }

        }

    }
}
