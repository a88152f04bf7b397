/*
 * Static helpers that turn a total station profile's reflector and prism settings into display
 * text, numeric prism constants and aiming modes. The profile's reflector type decides which
 * target block is read: Prism and ReflectorLongRange use TargetIR, ReflectorLess uses TargetRL,
 * and Tape uses TargetTape. Helpers that read TPSInstrument.strList call TPSInstrument.SetStrings
 * first. The fixed prism constants 17.5, 23.1, 30.0 and 34.4 appear separately in GetPrismDesc,
 * GetPrismConstant and TargetConstant, so changing one of them means changing all three.
 */
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
	public class TPSUtilities
	{
		/// <summary>
		/// Return the description of the current EDM mode
		/// </summary>
		/// <param name="mode">current mode</param>
		/// <returns>description of the current mode</returns>
		public static string GetEDMModeDesc(TPSEDMMode mode)
		{
			// Only the three listed EDM modes get a short code; any other mode leaves the switch
			// and returns an empty string.
			switch (mode)
			{
				case TPSEDMMode.StandardMeasure:
					return "STD";
				case TPSEDMMode.Fast:
					return "FAST";
				case TPSEDMMode.Continuous:
					return "TRK";
				default:
					break;
			}
			return "";
		}

		public static string GetTargetDesc(TPSReflectorType rt)
		{
			// SetStrings runs before strList[4] is read, because the reflectorless label comes
			// from that list rather than from a literal.
			TPSInstrument.SetStrings();
			if (rt == TPSReflectorType.Prism)
				return "Prism";
			else if (rt == TPSReflectorType.ReflectorLongRange)
				return "Prism LR";
			else if (rt == TPSReflectorType.ReflectorLess)
				return TPSInstrument.strList[4];
			else if (rt == TPSReflectorType.Tape)
				return "Tape";
			return "";
		}

		public static string GetTargetDesc(InstrumentProfileTPS profile, bool bOneLine)
		{
			TPSInstrument.SetStrings();
			// Prism and long-range prism share the infrared target, so both are described through
			// GetPrismDesc.
			if (profile.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
				profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
			{
				return GetPrismDesc(profile.TargetIR.PrismType, profile.TargetIR.PrismConstant, bOneLine);
			}
			else if (profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
			{
				string s = TPSInstrument.strList[4];
				if (bOneLine) s += " ";
				else s += ("\r\n");
				// The constant is formatted with one decimal and no unit. For example, 34.4 with
				// bOneLine false gives the label, a CRLF, then "(34.4)"; GetPrismDesc appends "
				// mm" instead.
				s = s + "(" + profile.TargetRL.PrismConstant.ToString("F1", StringConverter.nfs.nfi) + ")";
				return s;
			}
			else if (profile.TPSSettings.ReflectorType == TPSReflectorType.Tape)
			{
				string s = "Tape";
				if (bOneLine) s += " ";
				else s += ("\r\n");
				s = s + "(" + profile.TargetTape.PrismConstant.ToString("F1", StringConverter.nfs.nfi) + ")";
				return s;
			}
			return "";
		}

		public static string GetPrismDesc(TPSPrismType tp, double dK, bool bOneLine, bool bShort = false)
		{
			string s = "";
			TPSInstrument.SetStrings();
			// Each case builds either "label (K mm)" or the same text split by CRLF. bShort takes
			// effect only when bOneLine is also true, and then it drops the constant. Only Custom
			// shows dK; for example, MiniPrism on one line gives strList[7] + " (17.5 mm)". Values
			// not listed fall to the default, which uses strList[8] and 0.0 mm.
			switch (tp)
			{
				case TPSPrismType.Custom:
					if (bOneLine)
						s = TPSInstrument.strList[6] + " (" + dK.ToString("F1", StringConverter.nfs.nfi) + " mm)";
					else
						s = TPSInstrument.strList[6] + "\r\n(" + dK.ToString("F1", StringConverter.nfs.nfi) + " mm)";
					if (bOneLine && bShort)
						s = TPSInstrument.strList[6];
					break;
				case TPSPrismType.MiniPrism:
					if (bOneLine)
						s = TPSInstrument.strList[7] + " (17.5 mm)";
					else
						s = TPSInstrument.strList[7] + "\r\n(17.5 mm)";
					if (bOneLine && bShort)
						s = TPSInstrument.strList[7];
					break;
				case TPSPrismType.MiniPrism360:
					if (bOneLine)
						s = TPSInstrument.strList[7] + " 360° (30.0 mm)";
					else
						s = TPSInstrument.strList[7] + " 360°\r\n(30.0 mm)";
					if (bOneLine && bShort)
						s = TPSInstrument.strList[7];
					break;
				case TPSPrismType.Prism360:
					if (bOneLine)
						s = "360° (23.1 mm)";
					else
						s = "360°\r\n(23.1 mm)";
					if (bOneLine && bShort)
						s = "360°";
					break;
				case TPSPrismType.MiniPrism344:
					if (bOneLine)
					s = "360° (34.4 mm)";
				else
					s = "360°\r\n(34.4 mm)";
					if (bOneLine && bShort)
						s = "360°";
					break;
				case TPSPrismType.None:
					s = "";
					break;
				default:
					if (bOneLine)
						s = TPSInstrument.strList[8] + " (0.0 mm)";
					else
						s = TPSInstrument.strList[8] + "\r\n(0.0 mm)";
					if (bOneLine && bShort)
						s = TPSInstrument.strList[8];
					break;
			}
			return s;
		}

		/// <summary>
		/// Reflectorless and tape targets always show the caller's dK, whatever tp is. For prism
		/// targets only Custom uses dK, so dK 12.34 gives "12.3 mm", while fixed types show their
		/// literal constant.
		/// </summary>
		public static string GetPrismConstant(TPSReflectorType ReflectorType, TPSPrismType tp, double dK)
		{
			string s = "";
			if (ReflectorType == TPSReflectorType.ReflectorLess || ReflectorType == TPSReflectorType.Tape)
			{
				s = dK.ToString("F1", StringConverter.nfs.nfi) + " mm";
			}
			else
			{
				switch (tp)
				{
					case TPSPrismType.Custom:
						s = dK.ToString("F1", StringConverter.nfs.nfi) + " mm";
						break;
					case TPSPrismType.MiniPrism:
						s = "17.5 mm";
						break;
					case TPSPrismType.MiniPrism360:
						s = "30.0 mm";
						break;
					case TPSPrismType.Prism360:
						s = "23.1 mm";
						break;
					case TPSPrismType.MiniPrism344:
						s = "34.4 mm";
						break;
					case TPSPrismType.None:
						s = "";
						break;
					default:
						s = "0.0 mm";
						break;
				}
			}
			return s;
		}

		/// <summary>
		/// Returns the numeric form of the constants that GetPrismConstant shows as text, read from
		/// the target block that matches the reflector type. An unknown reflector type returns 0.
		/// </summary>
		public static float TargetConstant(TPSInstrument tps)
		{
			InstrumentProfileTPS profile = tps.TPSProfile;
			if (profile.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
				profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
			{
				switch (profile.TargetIR.PrismType)
				{
					case TPSPrismType.Custom:
						return profile.TargetIR.PrismConstant;
					case TPSPrismType.MiniPrism:
						return 17.5f;
					case TPSPrismType.MiniPrism360:
						return 30f;
					case TPSPrismType.Prism360:
						return 23.1f;
					case TPSPrismType.MiniPrism344:
						return 34.4f;
					case TPSPrismType.RoundPrism:
						return 0f;
					default:
						return 0f;
				}
			}
			else if (profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
			{
				// A reflectorless constant of 0 becomes 34.4 only for the six instrument classes
				// tested below; any other instrument gets 0 back.
				if (profile.TargetRL.PrismConstant == 0) // 0 default for Tape, not Reflector Less
				{
					if (tps is TPS_ZalnoLixZoom80 || tps is TPS_AlrinorGeoCOM || tps is TPS_AlrinorFlexLinePlus || 
						tps is TPS_AlrinorGSIOnLine || tps is TPS_AlrinorGeoCOMAuto || tps is TPS_ZalnoLixZoom90)
						return 34.4f;
					else
						return profile.TargetRL.PrismConstant;
				}
				else
					return profile.TargetRL.PrismConstant;
			}
			else if (profile.TPSSettings.ReflectorType == TPSReflectorType.Tape)
			{
				return profile.TargetTape.PrismConstant;
			}

			return 0f;
		}

		/// <summary>
		/// Cycles RoundPrism, MiniPrism, Prism360, MiniPrism360, MiniPrism344, Custom, None, and
		/// back to RoundPrism. Any other value returns None, so the next call rejoins the cycle.
		/// </summary>
		public static TPSPrismType GetNextPrismType(TPSPrismType pt)
		{
			if (pt == TPSPrismType.RoundPrism)
				return TPSPrismType.MiniPrism;
			else if (pt == TPSPrismType.MiniPrism)
				return TPSPrismType.Prism360;
			else if (pt == TPSPrismType.Prism360)
				return TPSPrismType.MiniPrism360;
			else if (pt == TPSPrismType.MiniPrism360)
				return TPSPrismType.MiniPrism344;
			else if (pt == TPSPrismType.MiniPrism344)
				return TPSPrismType.Custom;
			else if (pt == TPSPrismType.Custom)
				return TPSPrismType.None;
			else if (pt == TPSPrismType.None)
				return TPSPrismType.RoundPrism;
			else
				return TPSPrismType.None;
		}
		/// <summary>
		/// A null profile, or a reflector type outside the four handled ones, yields None.
		/// </summary>
		public static TPSPrismType GetPrismType(InstrumentProfileTPS profile)
		{
			if (profile != null)
			{
				if (profile.TPSSettings.ReflectorType == TPSReflectorType.Prism ||
					profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
					return profile.TargetIR.PrismType;
				else if (profile.TPSSettings.ReflectorType == TPSReflectorType.ReflectorLess)
					return profile.TargetRL.PrismType;
				else if (profile.TPSSettings.ReflectorType == TPSReflectorType.Tape)
					return profile.TargetTape.PrismType;
			}
			return TPSPrismType.None;
		}

		/// <summary>
		/// restituisce lo stato di centramento del prisma, dove con lock vengono indicati sia il Lock normale, che l'NCL
		/// </summary>
		public static TPSPrismAimMode PrismAimMode(TPSInstrument tps)
		{
			// Only the Prism reflector yields an aim mode, so ReflectorLongRange gets None. An
			// enabled ATR setting takes priority over the current lock status.
			if (tps.TPSProfile.TPSSettings.ReflectorType == TPSReflectorType.Prism)
			{
				if (tps.TPSProfile.TPSSettings.ATRState)
					return TPSPrismAimMode.ATR;
				else
				{
					if (tps.CurrentLockStatus == TPSLockStatus.LockedIn)
						return TPSPrismAimMode.Lock;
					else
						return TPSPrismAimMode.Manual;
				}
			}
			else
				return TPSPrismAimMode.None;
		}

		/// <summary>
		/// Non-Prism reflectors get an empty string. Otherwise strList[9] is used for ATR,
		/// strList[10] for Lock, and strList[11] for every other mode, None included.
		/// </summary>
		public static string GetPrismAimModeDesc(TPSReflectorType reflectorType, TPSPrismAimMode mode)
		{
			if (reflectorType == TPSReflectorType.Prism)
			{
				TPSInstrument.SetStrings();
				if (mode == TPSPrismAimMode.ATR)
				{
					return TPSInstrument.strList[9];
				}
				else if (mode == TPSPrismAimMode.Lock)
				{
					return TPSInstrument.strList[10];
				}
				else
					return TPSInstrument.strList[11];
			}

			return "";
		}
	}
}
