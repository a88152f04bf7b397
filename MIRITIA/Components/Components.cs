/*
 * Holds the shared UI text table and the style manager for the components library. SetStrings
 * fills strList once, either from the ProcLanguageLoadStrings callback or from built-in English
 * defaults. Other code then reads texts by index, as the delalistviewadapter enum does with index
 * 6. SetStrings must run before strList is read, since strList starts as null.
 */
using System;

using MIRITIA.Components.UI;

namespace MIRITIA.Components
{
    public class Components
    {
        /// <summary>Indices in strList of the adapter's texts.</summary>
        public enum delalistviewadapter { Delete = 6 }

        /// <summary>
        /// Array of Strings to use into Components
        /// </summary>
        public static string[] strList = null;

        /// <summary>
        /// Optional provider of localized texts. It must be assigned before the first SetStrings
        /// call, because once strList is set this callback is never consulted again. The array it
        /// returns must cover every index that readers use, such as 6.
        /// </summary>
        public static  OnLanguageStringsEventHandler ProcLanguageLoadStrings;
        public static StyleManager StyleManager = new StyleManager();
        /// <summary>
        /// Fills the table lazily, once: a later call does nothing while strList is non-null, so
        /// switching language needs strList set back to null first.
        /// </summary>
        public static void SetStrings()
        {
            if (strList == null)
            {
                if (ProcLanguageLoadStrings != null)
                {
                    strList = ProcLanguageLoadStrings();
                }
                else
                {
                    // Fallback table of 33 entries, indices 0 to 32. Month names start at 7 and
                    // weekday names at 19, with Sunday first.
                    strList = new string[33];
                    /* [0] */  strList[0] = "** FREE **";
                    /* [1] */  strList[1] = "** FREE **";
                    /* [2] */  strList[2] = "Weather";
                    /* [3] */  strList[3] = "Updating data in progress...";
                    /* [4] */  strList[4] = "Cancel";
                    /* [5] */  strList[5] = "Close";
                    /* [6] */  strList[6] = "Delete";
                    /* [7] */  strList[7] = "January";
                    /* [8] */  strList[8] = "February";
                    /* [9] */  strList[9] = "March";
                    /* [10] */  strList[10] = "April";
                    /* [11] */  strList[11] = "May";
                    /* [12] */  strList[12] = "June";
                    /* [13] */  strList[13] = "July";
                    /* [14] */  strList[14] = "August";
                    /* [15] */  strList[15] = "September";
                    /* [16] */  strList[16] = "October";
                    /* [17] */  strList[17] = "November";
                    /* [18] */  strList[18] = "December";
                    /* [19] */  strList[19] = "Sunday";
                    /* [20] */  strList[20] = "Monday";
                    /* [21] */  strList[21] = "Tuesday";
                    /* [22] */  strList[22] = "Wednesday";
                    /* [23] */  strList[23] = "Thursday";
                    /* [24] */  strList[24] = "Friday";
                    /* [25] */  strList[25] = "Saturday";
                    /* [26] */  strList[26] = "Colors";
                    /* [27] */  strList[27] = "H";
                    /* [28] */  strList[28] = "h";
                    /* [29] */  strList[29] = "Name";
                    /* [30] */  strList[30] = "Code";
                    /* [31] */  strList[31] = "Settings";
                    /* [32] */  strList[32] = "OK";
                }
            }
        }
    }

}
