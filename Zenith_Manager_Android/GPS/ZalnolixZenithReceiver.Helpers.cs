/*
 * Helper members for a receiver that talks NMEA-style text through GPS_Nmea, with every string
 * fetched by numeric id through ResourceStrings.ReadPrefixedString. A paired id table turns a
 * sentence code into its label, and the stored m_GNSSModel picks a command prefix. A checksum
 * routine XORs the characters of a sentence. Two receiver queries go through SendQuery: one parses
 * a position answer into GPSData, and the other reads a flag from the third field of a reply.
 */
using System;

using MIRITIA.Core;

using Android;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Util;

using App.Gps.Settings;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.GPS
{
  /// <summary>
  /// Classe de réalisation d'opération sur les récepteurs de type Zalnolix
  /// </summary>
  public partial class ZalnolixZenithReceiver : GPS_Nmea
  {
    /// <summary>
    /// Each row pairs the id of a sentence code (column 0) with the id of its label text (column
    /// 1).
    /// </summary>
    private static readonly int[,] SentenceTextIds =
    {
      { 8550, 25024 },
      { 9928, 25035 },
      { 13500, 25046 },
      { 20328, 25057 },
      { 20325, 25068 },
      { 19958, 25077 },
      { 20019, 25088 },
      { 20022, 25099 },
      { 20025, 25118 },
      { 20028, 25131 },
      { 20031, 25144 },
      { 24839, 25157 },
      { 21918, 25188 },
      { 21923, 25211 },
      { 24844, 25236 },
      { 24849, 25251 },
      { 23533, 25266 },
      { 21928, 25279 },
      { 21933, 25294 },
      { 21689, 25303 },
      { 20409, 25318 },
      { 24854, 25337 },
      { 24859, 25366 },
      { 24864, 25387 },
      { 24869, 25410 },
      { 24874, 25421 },
      { 24879, 25436 },
      { 24884, 25455 },
      { 24889, 25484 },
      { 24894, 25499 },
      { 24899, 25516 },
      { 24904, 25533 },
      { 24909, 25550 },
      { 24914, 25563 },
      { 24919, 25578 },
      { 24924, 25595 },
      { 24929, 25616 },
      { 24934, 25631 },
      { 24939, 25658 },
      { 24944, 25683 },
      { 24949, 25710 },
      { 24954, 25737 },
      { 24959, 25762 },
      { 24964, 25789 },
      { 24969, 25804 },
      { 24974, 25819 },
      { 24979, 25834 },
      { 24984, 25851 },
      { 24989, 25860 },
      { 24994, 25869 },
      { 24999, 25878 },
      { 25004, 25887 },
      { 25009, 25896 },
      { 25014, 25913 },
      { 25019, 25936 },
      { 20519, 25945 },
      { 20524, 25962 },
      { 20529, 25979 },
      { 20534, 25996 },
      { 20539, 26013 },
    };

    /// <summary>
    /// Lookup is a linear scan in row order, so the first row whose code string matches wins.
    /// </summary>
    private string GetSentenceText(string strCode)
    {
      for (int i = 0; i < SentenceTextIds.GetLength(0); i++)
      {
        if (strCode == ResourceStrings.ReadPrefixedString(SentenceTextIds[i, 0]))
          return ResourceStrings.ReadPrefixedString(SentenceTextIds[i, 1]);
      }
      // An unmatched code, including null or an empty string, gets the text of this fallback id.
      return ResourceStrings.ReadPrefixedString(19385);
    }

    /// <summary>
    /// Models 25 and 25PRO share a prefix; any model not listed yields an empty prefix.
    /// </summary>
    private string GetModelCommandPrefix()
    {
      switch (m_GNSSModel)
      {
        case GNSSModel.ZalnolixZenith15: return ResourceStrings.ReadPrefixedString(11396);
        case GNSSModel.ZalnolixZenith16: return ResourceStrings.ReadPrefixedString(26038);
        case GNSSModel.ZalnolixZenith25:
        case GNSSModel.ZalnolixZenith25PRO: return ResourceStrings.ReadPrefixedString(11419);
        case GNSSModel.ZalnolixZenith40: return ResourceStrings.ReadPrefixedString(26061);
      }
      return "";
    }

    /// <summary>
    /// Only characters after '$' and before '*' or the end are XORed. For example, "$AB*" gives 65
    /// XOR 66 = 3.
    /// </summary>
    private string ComputeChecksum(string strTrame)
    {
      int cs = 0;
      bool bValid = false;
      string str = strTrame;
      for (int j = 0; j < str.Length; j++)
      {
        char c = str[j];

        if (c == '$') bValid = true;
        else if (c == '*') break;
        else if (bValid)
        {
          // Assigning when cs is 0 equals XOR with 0, so both branches are one XOR. Convert.ToByte
          // throws on characters above 255.
          if (cs == 0) cs = System.Convert.ToByte(c);
          else cs ^= System.Convert.ToByte(c);
        }
      }
      // The result is formatted with a format string read from the resources.
      return cs.ToString(ResourceStrings.ReadPrefixedString(13688));
    }
    /// <summary>
    /// Lecture des coordonnées du récepteur
    /// </summary>
    public override bool GetSinglePosition(out GPSPosition posGPS, out bool bENZ, out MIRITIA.Core.XYZPoint posENZ)
    {
      // If the query fails, the caller gets the base class result.
      bool ret = base.GetSinglePosition(out posGPS, out bENZ, out posENZ);
      string str;
      if (SendQuery(ResourceStrings.ReadPrefixedString(26084), out str))
      {
        m_nmeaparser.ParseAlrinorPOS(str);
        // On a successful query, the parsed answer replaces the base result and all three out
        // values.
        ret = GPSData.GetPosition(out posGPS, out bENZ, out posENZ);
      }
      return ret;
    }

    private bool? ReadFlagStatus()
    {
      string answer;
      bool ret = SendQuery(ResourceStrings.ReadPrefixedString(26121), out answer);
      if (answer.Length > 0)
      {
        string[] res = answer.Split(',');
        if (res.Length > 2)
        {
          // A reply counts as true when the upper-cased third comma field contains the flag text.
          return res[2].ToUpper().IndexOf(ResourceStrings.ReadPrefixedString(26154)) >= 0;
        }
      }
      // An empty reply or one with fewer than three fields returns false.
      return false;

    }
  }
}
