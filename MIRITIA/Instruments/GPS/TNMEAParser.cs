/*
 * Collects text from a GNSS receiver stream, splits it into sentences, checks each XOR checksum,
 * and hands each checked sentence to a field parser chosen by its identifier; the field parsers
 * raise the events below. Parse, ParseBasic and ParseAlrinor are three entry points that frame and
 * route sentences differently, and all three share the sPrevSentence carry-over buffer. The
 * parsers also share state through fields: ParseGPGGA and ParseAlrinorGPGGA store the last GGA
 * text for LastGGA, ParseAlrinorGPGGA stores a correction age that a later ParseAlrinorPOS
 * reports, and the GLONASS flag changes which GGA variants ParseAlrinor accepts. Two setter flags
 * (UseCompassPosition, AlrinorPOSPositionGround) choose which position event fires.
 */
using System;
using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using Zenith_Manager_Android.GPS;

namespace MIRITIA.Instruments.GPS
{
	public class TNMEAParser
	{
		public delegate void OnBaseNameEventHandler(string sBase);
		public delegate void OnBatteryLevelEventHandler(int iLevelA, int iLevelB);
		public delegate void OnCovarianceFactorsEventHandler(double dCovXX, double dCovXY, double dCovXZ, double dCovYY, double dCovYZ, double dCovZZ);
		public delegate void OnDOPEventHandler(float dPDOP, float dHDOP, float dVDOP, bool bGDOP, float dGDOP);
		public delegate void OnDirectionSpeedEventHandler(bool bDirection, double dAngle, bool bSpeed, double dSpeed);
		public delegate void OnGSMLevelEventHandler(int iLevel);
		public delegate void OnInvalidPositionEventHandler();
		public delegate void OnMessageEventHandler(string message);
		public delegate void OnPosition2DEventHandler(double dLat, double dLon);
		public delegate void OnPositionEventHandler(double dLat, double dLon, double dH);
		public delegate void OnQualityEventHandler(GPSFixQuality quality, short iAGE, DateTime dt);
		public delegate void OnRMSEventHandler(float dXRMS, float dYRMS, float dHRMS, float dVRMS);
		/// <summary>
		/// vData holds the raw text after the leading fields, converted to bytes one character per
		/// byte with code page 437.
		/// </summary>
		public delegate void OnRTCM31EventHandler(int iMsgGroup, int iMsgType, int iBytes, byte[] vData);
		public delegate void OnReferencePositionEventHandler(double dLat, double dLon, double dH, string sBase);
		/// <summary>
		/// Carries up to four satellites from one GSV sentence. A slot that the sentence does not
		/// fill is passed with zero values.
		/// </summary>
		public delegate void OnSatellitesEventHandler(SatelliteType type, int iSV1, double dAz1, double dElev1, int iSNR1, int iSV2, double dAz2, double dElev2, int iSNR2, int iSV3, double dAz3, double dElev3, int iSNR3, int iSV4, double dAz4, double dElev4, int iSNR4, bool bFirstGSVSentence, bool bLastGSVSentence);
		public delegate void OnSensorGroundPositionEventHandler(double dLat, double dLon, double dHeight);
		public delegate void OnSensorPoseEventHandler(double dPitch, double dRoll, double dTilt, double dOrientation, bool bInterference);
		public delegate void OnSentenceEventHandler(string sentence);
		public delegate void OnUsedSatellitesEventHandler(short iUsedSatellites);

		// Glonass Data flag
		private bool m_bGlonassData;
		// Accepts Glonass GGA messages
		private bool m_bAllGGA;
		// Flag for Compass Position
		private bool m_bUseCompassPosition;
		// Previus sentence
		private string sPrevSentence;
		// Last GGA message
		private string m_sLastGGA;

		// Alrinor POSE Position Ground
		private bool m_bAlrinorPOSPositionGround;

		/// <summary>
		/// Line-end characters that ParseBasic looks for. ParseBasic cuts a sentence at whichever
		/// of the two comes first.
		/// </summary>
		private char[] m_vEOL;

		/// <summary>
		/// Correction age in whole seconds, stored by ParseAlrinorGPGGA and reported by
		/// ParseAlrinorPOS. -1 means no age has been read.
		/// </summary>
		private short m_iAGE;

		// Data Events
		public event OnRMSEventHandler OnRMS;
		public event OnDOPEventHandler OnDOP;
		public event OnPositionEventHandler OnPosition;
		public event OnPositionEventHandler OnPositionGround;
		public event OnPosition2DEventHandler OnPosition2D;
		public event OnSatellitesEventHandler OnSatellites;
		public event OnReferencePositionEventHandler OnReferencePosition;
		public event OnInvalidPositionEventHandler OnInvalidPosition;
		public event OnQualityEventHandler OnQuality;
		public event OnCovarianceFactorsEventHandler OnCovarianceFactors;
		public event OnBatteryLevelEventHandler OnBatteryLevel;
		public event OnUsedSatellitesEventHandler OnUsedSatellites;
		public event OnBaseNameEventHandler OnBaseName;
		public event OnDirectionSpeedEventHandler OnDirectionSpeed;
		public event OnGSMLevelEventHandler OnGSMLevel;
		public event OnSentenceEventHandler OnNMEASentence;
		public event OnSentenceEventHandler OnGenericSentence;
		public event OnMessageEventHandler OnMessage;
		public event OnRTCM31EventHandler OnRTCM31;
		public event OnSensorPoseEventHandler OnSensorPosition;
		public event OnSensorGroundPositionEventHandler OnSensorGroundPosition;

		/// <summary>
		/// Starts with an empty carry-over buffer, no GLONASS GGA seen, both position-routing flags
		/// off and the age set to -1.
		/// </summary>
		public TNMEAParser()
		{
			sPrevSentence = "";
			m_bGlonassData = false;
			m_sLastGGA = "";
			m_bAllGGA = false;
			m_bUseCompassPosition = false;
			m_vEOL = new char[] { '\r', '\n' };
			m_bAlrinorPOSPositionGround = false;
			m_iAGE = (-1);
		}
    
		/// <summary>
		/// Splits the buffered text at CR or LF, checks the checksum up to the first '*', and
		/// routes only standard talker sentences. Any text that fails the check, and any checked
		/// sentence not routed below, goes to OnGenericSentence.
		/// </summary>
		public void ParseBasic(string sentence)
		{
			int iPos = -1;
			try
			{
				// Text left over from the previous call comes first, so this method must be called
				// with chunks in stream order. Parse, ParseBasic and ParseAlrinor share this buffer,
				// so a parser object should be fed by only one of them.
				if (sPrevSentence.Length > 0)
					sPrevSentence += sentence;
				else
					sPrevSentence = sentence;
					
				// ParseBasic ends a sentence at the first CR or LF, unlike Parse and ParseAlrinor,
				// which wait for a CR that follows "*hh".
				iPos = sPrevSentence.IndexOfAny(m_vEOL);
				while (iPos >= 0)
				{
					// The piece before the terminator is one candidate sentence. It may still have
					// leading text before '$' or '@', and its "*hh" checksum.
					sentence = sPrevSentence.Substring(0, iPos);

					if (this.IsValidNMEA(sentence))
					{
						int iStart = sentence.IndexOf('$');
						if (iStart < 0)
							iStart = sentence.IndexOf('@');
						// Keeps the text from the start character up to the first '*', so handlers
						// get "$GPGGA,..." without the checksum.
						sentence =  sentence.Substring(iStart, sentence.IndexOf('*') - iStart);
						if (OnNMEASentence != null)
							OnNMEASentence(sentence);
						// Substring(0, 6) throws when the cut sentence is shorter than six
						// characters. The catch below then drops that sentence, and the rest of
						// the buffer waits for the next call.
						string sIdentifier = sentence.Substring(0, 6);
						if (sIdentifier == "$GPGGA" || sIdentifier == "$GNGGA")
							ParseGPGGA(sentence);
						else if (sIdentifier == "$GPGLL" || sIdentifier == "$GNGLL")
							ParseGPGLL(sentence);
						else if (sIdentifier == "$GPGSV")
							ParseGPGSV(sentence, SatelliteType.stGPS);
						else if (sIdentifier == "$GLGSV")
							ParseGPGSV(sentence, SatelliteType.stGLONASS);
						else if (sIdentifier == "$BDGSV")
							ParseGPGSV(sentence, SatelliteType.stBEIDOU);
						else if (sIdentifier == "$GAGSV")
							ParseGPGSV(sentence, SatelliteType.stGALILEO);
						else if (sIdentifier == "$GPGSA" || sIdentifier == "$GNGSA")
							ParseGPGSA(sentence);
						else if (sIdentifier == "$GPGST" || sIdentifier == "$GNGST")
							ParseGPGST(sentence);
						else if (sIdentifier == "$GPGGQ")
							ParseGPGGQ(sentence);
						else if (sIdentifier == "$GPVTG" || sIdentifier == "$GNVTG")
							ParseGPVTG(sentence);
						else if (sIdentifier == "$GPACC")
							ParseGPACCURACY(sentence);
						else if (OnGenericSentence != null)
							OnGenericSentence(sentence);
					}
					else if (OnGenericSentence != null)
						OnGenericSentence(sentence);

					// The terminator is a CRLF pair or a lone CR or LF; an LF that arrives at the start
					// of the next chunk after its CR ends an empty line.
					int iEOL = (sPrevSentence[iPos] == '\r' && sPrevSentence.Length > iPos + 1 && sPrevSentence[iPos + 1] == '\n') ? 2 : 1;
					// If the terminator ends the buffer, the buffer is cleared and the loop stops,
					// because no further sentence can be complete yet.
					if (sPrevSentence.Length > iPos + iEOL)
						sPrevSentence = sPrevSentence.Substring(iPos + iEOL);
					else
					{
						sPrevSentence = "";
						break;
					}
					iPos = sPrevSentence.IndexOfAny(m_vEOL);
				}
			}
			catch 
			{
				PassOverSentence(iPos);
			}
		}

		/// <summary>
		/// Drops the buffered sentence that ends at iPos (and its two-character line end), so a
		/// sentence whose handling threw does not block the ones after it.
		/// </summary>
		private void PassOverSentence(int iPos)
		{
			// With iPos at -1 no sentence was located, so the buffer stays as it is and waits for
			// more input.
			if (iPos >= 0)
				sPrevSentence = (sPrevSentence.Length > iPos + 2) ? sPrevSentence.Substring(iPos + 2) : "";
		}

		/// <summary>
		/// General entry point for receivers that mix standard '$' sentences with '@'-prefixed
		/// sentences. A sentence counts as complete only when its Common.CR comes three characters
		/// after a '*'.
		/// </summary>
		public void Parse(string sentence)
		{
			int iPos = -1;
			try
			{
				if (sPrevSentence.Length > 0)
					sPrevSentence += sentence;
				else
					sPrevSentence = sentence;

				// Any Common.CR that is not preceded by "*hh" is skipped, so it does not split a
				// sentence. A Common.CR in the first three positions is accepted as found. With no
				// suitable terminator iPos is -1, and the whole buffer waits for the next call.
				iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR);
				while (iPos >= 3 && sPrevSentence[iPos - 3] != '*')
					iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR, iPos + 1);
			
				while (iPos >= 0)
				{
					sentence = sPrevSentence.Substring(0, iPos);

					int iStart;
					// IsValidGENMEA also returns the index of the first '$' or '@', so junk bytes
					// before the start character are dropped along with the checksum.
					if (this.IsValidGENMEA(sentence, out iStart))
					{
						sentence = sentence.Substring(iStart, sentence.LastIndexOf('*') - iStart);
						if (OnNMEASentence != null)
							OnNMEASentence(sentence);
						
						// Sentences shorter than six characters throw here. The catch below logs
						// the error and drops that sentence.
						string sIdentifier = sentence.Substring(0, 6);
						if (sIdentifier == "$GPGGA" || sIdentifier == "$GNGGA")
							ParseGPGGA(sentence);
						else if (sIdentifier == "$GPGLL" || sIdentifier == "$GNGLL")
							ParseGPGLL(sentence);
						else if (sIdentifier == "$GPGSV")
							ParseGPGSV(sentence, SatelliteType.stGPS);
						else if (sIdentifier == "$GLGSV")
							ParseGPGSV(sentence, SatelliteType.stGLONASS);
						else if (sIdentifier == "$BDGSV")
							ParseGPGSV(sentence, SatelliteType.stBEIDOU);
						else if (sIdentifier == "$GAGSV")
							ParseGPGSV(sentence, SatelliteType.stGALILEO);
						else if (sIdentifier == "$GPGSA" || sIdentifier == "$GNGSA")
							ParseGPGSA(sentence);
						else if (sIdentifier == "$GPGST" || sIdentifier == "$GNGST")
							ParseGPGST(sentence);
						else if (sIdentifier == "$GPGGQ")
							ParseGPGGQ(sentence);
						else if (sIdentifier == "@GEREF")
							ParseGEREF(sentence);
						else if (sIdentifier == "@GEVCV")
							ParseGECVC(sentence);
						else if (sIdentifier == "$GPVTG" || sIdentifier == "$GNVTG")
							ParseGPVTG(sentence);
						else if (sIdentifier == "@GEPOS")
							ParseGEPOSE(sentence);
						else if (sIdentifier == "@GEGND")
							ParseGEGND(sentence);
						else if (sIdentifier == "@GERTC")
						{
							// RTCM wrapper sentences are told apart by an eleven-character prefix.
							// Any other @GERTC sentence raises no event, not even
							// OnGenericSentence.
							sIdentifier = sentence.Substring(0, 11);
							if (sIdentifier == "@GERTCM1021")
								ParseGERTCM(sentence, 1021);
							else if (sIdentifier == "@GERTCM1023")
								ParseGERTCM(sentence, 1023);
							else if (sIdentifier == "@GERTCM1025")
								ParseGERTCM(sentence, 1025);
						}
						else if (OnGenericSentence != null)
							OnGenericSentence(sentence);
					}
					else if (OnGenericSentence != null)
						OnGenericSentence(sentence);

					// Skips the Common.CR and the one character after it, so the line end is taken
					// as two characters long.
					if (sPrevSentence.Length > iPos + 2)
						sPrevSentence = sPrevSentence.Substring(iPos + 2);
					else
					{
						sPrevSentence = "";
						break;
					}

					iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR);
					while (iPos >= 3 && sPrevSentence[iPos - 3] != '*')
						iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR, iPos + 1);
				}
			}
			catch(Exception ex)
			{
				// Every exception from the framing or from any handler ends this call. Its message
				// goes to the log, and only the current sentence is dropped.
				MIRITIA.CoreAndroid.LogManager.WriteLogFile("NMEA Error:" + ex.Message);
				PassOverSentence(iPos);
			}
		}

		/// <summary>
		/// Entry point for the PLEIR-style stream. Framing is the same as in Parse, but only '$'
		/// starts a sentence, and GGA handling depends on the GLONASS flag and AllGGA.
		/// </summary>
		public void ParseAlrinor(string sentence)
		{
			int iPos = -1;
			try
			{
				if (sPrevSentence.Length > 0)
					sPrevSentence += sentence;
				else
					sPrevSentence = sentence;

				iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR);
				while(iPos >= 3 && sPrevSentence[iPos - 3] != '*')
					iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR, iPos + 1);
			
				while (iPos >= 0)
				{
					sentence = sPrevSentence.Substring(0, iPos);

					if (this.IsValidAlrinorNMEA(sentence))
					{
						// IsValidAlrinorNMEA checksums from the first '$', so a '$' is known to
						// exist here.
						int iStart = sentence.IndexOf('$');
						sentence = sentence.Substring(iStart, sentence.LastIndexOf('*') - iStart);
						
						if (OnNMEASentence != null)
							OnNMEASentence(sentence);

						string sIdentifier = sentence.Substring(0, 6);
						// Until a $GLGGA arrives (m_bGlonassData false) only $GPGGA is parsed. The
						// first $GLGGA sets the flag, and from then on only $GNGGA is parsed. With
						// AllGGA set, both are parsed whatever the flag. A GGA that is refused
						// falls through to the eleven-character check and ends up in
						// OnGenericSentence. Nothing in this class clears the flag after
						// construction.
						if (sIdentifier == "$GPGGA" && (this.m_bAllGGA || !m_bGlonassData))
							ParseAlrinorGPGGA(sentence);
						else if (sIdentifier == "$GLGGA" && (this.m_bAllGGA || !m_bGlonassData))
							m_bGlonassData = true;
						else if (sIdentifier == "$GNGGA" && (this.m_bAllGGA || m_bGlonassData))
							ParseAlrinorGPGGA(sentence);
						else if (sIdentifier == "$GPGSV")
							ParseGPGSV(sentence, SatelliteType.stGPS);
						else if (sIdentifier == "$GLGSV")
							ParseGPGSV(sentence, SatelliteType.stGLONASS);
						else if (sIdentifier == "$BDGSV")
							ParseGPGSV(sentence, SatelliteType.stBEIDOU);
						else if (sIdentifier == "$GAGSV")
							ParseGPGSV(sentence, SatelliteType.stGALILEO);
						else if (sIdentifier == "$GPGSA" || sIdentifier == "$GNGSA" || sIdentifier == "$GLGSA")
							ParseGPGSA(sentence);
						else if (sIdentifier == "$GPVTG" || sIdentifier == "$GNVTG")
							ParseGPVTG(sentence);
						else
						{
							// Any identifier not matched above is compared against 11-character
							// $PLEIR,xxx, prefixes. A sentence shorter than 11 characters throws
							// here; the catch passes over it and the rest waits for the next call.
							sIdentifier = sentence.Substring(0, 11);
							if (sIdentifier == "$PLEIR,POS,")
								ParseAlrinorPOS(sentence);
							else if (sIdentifier == "$PLEIR,BAT,")
								ParseAlrinorBattery(sentence);
							else if (sIdentifier == "$PLEIR,RTP,")
								ParseAlrinorReferenceBase(sentence);
							else if (sIdentifier == "$PLEIR,MSG,")
								ParseAlrinorMessage(sentence);
							else if (sIdentifier == "$PLEIR,RTM,")
								ParseAlrinorRTCM31(sentence);
							else if (sIdentifier == "$PLEIR,TPV,")
								ParseAlrinorTPV(sentence);
							else if (OnGenericSentence != null)
								OnGenericSentence(sentence);
						}
					}
					else if (OnGenericSentence != null)
						OnGenericSentence(sentence);

					if (sPrevSentence.Length > iPos + 2)
						sPrevSentence = sPrevSentence.Substring(iPos + 2);
					else
					{
						sPrevSentence = "";
						break;
					}

					iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR);
					while (iPos >= 3 && sPrevSentence[iPos - 3] != '*')
						iPos = sPrevSentence.IndexOf(MIRITIA.Core.Common.CR, iPos + 1);
				}
			}
			catch 
			{
				PassOverSentence(iPos);
			}
		}
		
		/// <summary>
		/// Write-only switch read by ParseAlrinor's GGA selection.
		/// </summary>
		public bool AllGGA
		{
			set
			{
				m_bAllGGA = value;
			}
		}

		public bool UseCompassPosition
		{
			set
			{
				m_bUseCompassPosition = value;
			}
		}

		/// <summary>
		/// Fields 1 to 3 already hold decimal degrees and height, so only a degree-to-radian scale
		/// is needed; field 4 is passed on as the base name. All three coordinate fields must be
		/// non-empty, or no event fires.
		/// </summary>
		public void ParseGEREF(string sentence)
		{
			if (OnReferencePosition != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 5)
				{
					if (vSentenceParts[1].Length > 0 && vSentenceParts[2].Length > 0 && vSentenceParts[3].Length > 0)
					{
						double dLat = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1]) * Math.PI / 180.0;
						double dLon = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[2]) * Math.PI / 180.0;
						double dH = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3]);
                
						OnReferencePosition(dLat, dLon, dH, vSentenceParts[4]);
					}
				}
			}
		}
    
		/// <summary>
		/// Fields 1, 2, 3, 5, 6 and 9 are passed as XX, XY, XZ, YY, YZ and ZZ; fields 4, 7 and 8
		/// are not read. If the nine fields form a row-major 3x3 matrix, these six are its upper
		/// triangle.
		/// </summary>
		public void ParseGECVC(string sentence)
		{
			if (OnCovarianceFactors != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 10)
				{
					if (vSentenceParts[1].Length > 0 && vSentenceParts[2].Length > 0 && vSentenceParts[3].Length > 0
						&& vSentenceParts[5].Length > 0 && vSentenceParts[6].Length > 0 && vSentenceParts[9].Length > 0)
					{
						double dCovXX = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1]);
						double dCovXY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[2]);
						double dCovXZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3]);
						double dCovYY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[5]);
						double dCovYZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[6]);
						double dCovZZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[9]);

						OnCovarianceFactors(dCovXX, dCovXY, dCovXZ, dCovYY, dCovYZ, dCovZZ);
					}
				}
			}
		}

		/// <summary>
		/// Reads the east/north/vertical error fields 6, 7 and 8 of a GST sentence. Nothing is
		/// raised unless OnRMS has a subscriber and all three fields are present.
		/// </summary>
		public void ParseGPGST(string sentence)
		{
			if (OnRMS != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 9)
				{
					if (vSentenceParts[6].Length > 0 && vSentenceParts[7].Length > 0 && vSentenceParts[8].Length > 0)
					{
						double dxRMS = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[6]);
						double dyRMS = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[7]);
						// The horizontal figure is the larger of the two axis errors: 0.012 and
						// 0.020 give 0.020.
						float dHRMS = (float) Math.Max(dxRMS, dyRMS);
						float dvRMS = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[8]);
						
						OnRMS((float) dxRMS, (float) dyRMS, dHRMS, dvRMS);
					}
				}
			}
		}

		/// <summary>
		/// Fields 15 to 17 are PDOP, HDOP and VDOP. GSA carries no GDOP, so the flag goes out false
		/// with a zero value.
		/// </summary>
		public void ParseGPGSA(string sentence)
		{
			if (OnDOP != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 18)
				{
					if (vSentenceParts[15].Length > 0 && vSentenceParts[16].Length > 0 && vSentenceParts[17].Length > 0)
					{
						float dPDOP = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[15]);
						float dHDOP = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[16]);
						float dVDOP = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[17]);
						OnDOP(dPDOP, dHDOP, dVDOP, false, 0);
					}
				}
			}
		}

		/// <summary>
		/// Only field 9 is read, and it is sent in the third OnRMS slot with the other three slots
		/// zero.
		/// </summary>
		public void ParseGPGGQ(string sentence)
		{
			if (OnRMS != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 10)
				{
					if (vSentenceParts[9].Length > 0)
					{
						float dDGPSAge = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[9]);
						OnRMS(0, 0, dDGPSAge, 0);
					}
				}
			}
		}
			
		/// <summary>
		/// Converts a GGA sentence into a radian position, fix quality, correction age, satellite
		/// count and base name. Nothing is parsed, and the last GGA is not stored, unless
		/// OnPosition has a subscriber.
		/// </summary>
		public void ParseGPGGA(string sentence)
		{
			if (OnPosition != null)
			{
				// Stored without "*hh". LastGGA rebuilds the checksum when the text is read back.
				m_sLastGGA = sentence;

				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 15)
				{
					// GGA has no date, so the date comes from the current UTC clock and only the
					// time of day comes from field 1. When field 1 is empty the current UTC time
					// is used as is.
					DateTime dt = System.DateTime.Now.ToUniversalTime();
					if (vSentenceParts[1].Length > 0)
					{
						// Time is hhmmss[.sss]. The digits after the point are a decimal
						// fraction of a second, read to the millisecond: ".5" gives 500 ms.
						int iHours = Convert.ToInt32(vSentenceParts[1].Substring(0, 2));
						int iMinutes = Convert.ToInt32(vSentenceParts[1].Substring(2, 2));
						int iSeconds = Convert.ToInt32(vSentenceParts[1].Substring(4, 2));
						int iMiliSeconds = 0;
						if (vSentenceParts[1].Length > 7)
							iMiliSeconds = Convert.ToInt32(vSentenceParts[1].Substring(7).PadRight(3, '0').Substring(0, 3));
						// A leap-second style 60 is folded into the next minute, so 12:34:60
						// becomes 12:35:00. An hour that reaches 24 this way makes the DateTime
						// constructor throw, and the caller drops the sentence.
						if (iSeconds >= 60)
						{
							iSeconds = 0;
							iMinutes++;
						}
						if (iMinutes >= 60)
						{
							iMinutes = 0;
							iHours++;
						}
						dt = new DateTime(dt.Year, dt.Month, dt.Day, iHours, iMinutes, iSeconds, iMiliSeconds);
					}

					double dLat, dLon, dH;
					short iUsedSatellites;
					string sBase;
					Byte bQuality;
					bool isValidPosition = false;

					if (vSentenceParts[2].Length > 0 && vSentenceParts[3].Length > 0 &&
						vSentenceParts[4].Length > 0 && vSentenceParts[5].Length > 0 && vSentenceParts[9].Length > 0)
					{
						// Pads the whole-number part to four digits so the degree/minute split
						// works for short values: "512.3456" becomes "0512.3456", which gives 5
						// degrees and 12.3456 minutes, or 5.20576 degrees.
						int iPos = vSentenceParts[2].IndexOf(".");
						string sVal = "";
						if (iPos >= 0)
                        {
							sVal = vSentenceParts[2].Substring(0, iPos);
                            sVal = sVal.PadLeft(4, '0');
                            vSentenceParts[2] = sVal + vSentenceParts[2].Substring(iPos);
                        }
						// The position counts as valid only when latitude, both hemisphere
						// letters, longitude and altitude fields are all non-empty.
						double dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[2].Substring(0, 2));
						double dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[2].Substring(2));
						dLat = MIRITIA.Core.Utility.DegreesToRadians(dDegrees + dMin / 60.0);
						if (vSentenceParts[3][0] == 'S')
							dLat = -dLat;

						iPos = vSentenceParts[4].IndexOf(".");
						sVal = "";
						if (iPos >= 0)
                        {
							sVal = vSentenceParts[4].Substring(0, iPos);
                            sVal = sVal.PadLeft(5, '0');
                            vSentenceParts[4] = sVal + vSentenceParts[4].Substring(iPos);
                        }
						// Longitude is padded to five digits before the point: "1234.5" becomes
						// "01234.5", which gives 12 degrees and 34.5 minutes, or 12.575 degrees.
						double dTemp = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[4].Substring(0, 3));
						dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[4].Substring(3));
						dLon = MIRITIA.Core.Utility.DegreesToRadians(dTemp + dMin / 60.0);
						if (vSentenceParts[5][0] == 'W')
							dLon = -dLon;

						// Field 9 is the altitude. In the standard GGA layout field 11 is the
						// geoid separation, so when it is present the sum is height above the
						// ellipsoid.
						dH = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[9]);
						if (vSentenceParts[11].Length > 0)
							dH += MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[11]);
						isValidPosition = true;
					}
					else
                    {
						dLat = 0;
						dLon = 0;
						dH = 0;
					}

					short iAge;
					// The cast drops the fraction, so an age of 1.8 becomes 1. ParseAlrinorGPGGA
					// rounds up instead.
					if (vSentenceParts[13].Length > 0)
						iAge = (short) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[13]);
					else
						iAge = -1;
					// Field 14 is passed on unchanged, and may be an empty string.
					sBase = vSentenceParts[14];

					GPSFixQuality eQuality = GPSFixQuality.fqUnknown;
					if (vSentenceParts[6].Length > 0)
					{
						switch (vSentenceParts[6][0])
						{
							case '0':
								eQuality = GPSFixQuality.fqUnknown;
								break;
							case '1':
								eQuality = GPSFixQuality.fqAutonomous;
								break;
							// Fix code 2 is differential, 5 is RTK float. Codes 3, 6 and above
							// stay as unknown.
							case '2':
								eQuality = GPSFixQuality.fqDGPS;
								break;
							case '4':
								eQuality = GPSFixQuality.fqRTKFixed;
								break;
							case '5':
								eQuality = GPSFixQuality.fqRTKFloat;
								break;
							default:
								break;
						}
					}

					// Convert.ToInt16 throws on a non-numeric count, and that drops the whole
					// sentence in the caller.
					if (vSentenceParts[7].Length > 0)
						iUsedSatellites = Convert.ToInt16(vSentenceParts[7]);
					else
						iUsedSatellites = 0;

					// Quality, satellite count and base name go out on both paths. On the invalid
					// path they are sent only if OnInvalidPosition has a subscriber.
					if (isValidPosition)
					{
						if (!m_bUseCompassPosition)
							OnPosition(dLat, dLon, dH);

						OnQuality?.Invoke(eQuality, iAge, dt);
						OnUsedSatellites?.Invoke(iUsedSatellites);
						OnBaseName?.Invoke(sBase);
					}
					else if (OnInvalidPosition != null)
					{
						OnInvalidPosition();
						OnQuality?.Invoke(eQuality, iAge, dt);
						OnUsedSatellites?.Invoke(iUsedSatellites);
						OnBaseName?.Invoke(sBase);
					}
				}
			}
		}

		/// <summary>
		/// Reads a GLL position with fixed 2-digit latitude and 3-digit longitude degree prefixes,
		/// with no padding as in ParseGPGGA. The gate is OnPosition, but the result goes out on
		/// OnPosition2D.
		/// </summary>
		public void ParseGPGLL(string sentence)
		{
			if (OnPosition != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 5)
				{
					double dLat, dLon;
					bool isValidPosition = false;

					if (vSentenceParts[1].Length > 0 && vSentenceParts[2].Length > 0 &&
						vSentenceParts[3].Length > 0 && vSentenceParts[4].Length > 0)
					{
						double dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1].Substring(0, 2));
						double dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1].Substring(2));
						dLat = MIRITIA.Core.Utility.DegreesToRadians(dDegrees + dMin / 60.0);
						if (vSentenceParts[2][0] == 'S')
							dLat = -dLat;

						dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3].Substring(0, 3));
						dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3].Substring(3));
						dLon = MIRITIA.Core.Utility.DegreesToRadians(dDegrees + dMin / 60.0);
						if (vSentenceParts[4][0] == 'W')
							dLon = -dLon;

						isValidPosition = true;
					}
					else
                    {
						dLat = 0;
						dLon = 0;
					}

					// When any of the four coordinate fields is empty, OnInvalidPosition fires
					// instead.
					if (isValidPosition)
						OnPosition2D?.Invoke(dLat, dLon);
					else if (OnInvalidPosition != null)
						OnInvalidPosition();
				}
			}
		}

		/// <summary>
		/// Reads one GSV sentence with up to four satellite blocks. Field 1 is the sentence count
		/// and field 2 this sentence's number, which give the first and last flags so subscribers
		/// can group a multi-sentence set.
		/// </summary>
		public void ParseGPGSV(string sentence, SatelliteType satType)
		{
			if (OnSatellites != null)
			{
				// fill in the default values
				int iSV1 = 0, iSNR1 = 0, iSV2 = 0, iSV3 = 0, iSNR2 = 0, iSV4 = 0, iSNR3 = 0, iSNR4 = 0;
				double dElev1 = 0, dAz1 = 0, dElev2 = 0, dAz2 = 0, dElev3 = 0, dAz3 = 0, dElev4 = 0, dAz4 = 0;
				bool bFirstGSVSentence = false, bLastGSVSentence = false;

				// Empty fields are kept by the split, so field positions stay fixed even when
				// values are missing.
				string[] vSentenceParts = this.GetWords(sentence);

				// GSV could have up to 4 satellites in one sentence
                // could be more than 1 sentence, so need to keep track

				if (vSentenceParts[2].Length > 0)
				{
					// is first sentence flag = 1
					bFirstGSVSentence = (vSentenceParts[2][0] == '1');
					// is last GSV sentence
					bLastGSVSentence = (vSentenceParts[2] == vSentenceParts[1]);
				}

				// Block i sits in fields 4i to 4i+3 (number, elevation, azimuth, SNR), so block 1
				// needs at least 8 fields and block 4 at least 20. A block that is cut short or
				// has an empty number is left at zero.
				for (int i = 1; i <= 4; i++)
				{
					if (vSentenceParts.Length - 1 >= (i * 4 + 3))	// each array portion of sentence has 4 pieces of data
					{
						if (vSentenceParts[i * 4].Length > 0) // need to have something in here to get a valid number
						{
							if (i == 1)
							{
								// grab first sat's azi & such
								iSV1 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[i * 4]);
								dElev1 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 1]);
								dAz1 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i*4) + 2]);
								iSNR1 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[(i*4) + 3]);
								// A first satellite numbered 33 to 63 turns the whole sentence
								// into SBAS, which also means no constellation offset is applied
								// below.
								if(32 < iSV1 && iSV1 < 64)
									satType = SatelliteType.stSBAS;
							}
							else if (i == 2)
							{
								// grab 2nd
								iSV2 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[i * 4]);
								dElev2 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 1]);
								dAz2 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 2]);
								iSNR2 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[(i * 4) + 3]);
							}
							else if (i == 3)
							{
								// grab 3rd
								iSV3 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[i * 4]);
								dElev3 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 1]);
								dAz3 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 2]);
								iSNR3 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[(i * 4) + 3]);
							}
							else if (i == 4)
							{
								//grab 4th
								iSV4 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[i * 4]);
								dElev4 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 1]);
								dAz4 = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[(i * 4) + 2]);
								iSNR4 = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[(i * 4) + 3]);
							}
						}
					}
				}

								
				// The offset is chosen from the first satellite's number only and added to every
				// non-zero slot. A GLONASS sentence whose first number is already 70 gets no
				// offset on any slot.
				int iModOrder = 0;

				// These offsets move small PRNs into separate ranges for each constellation. For
				// example, GLONASS 1 becomes 65, BeiDou 5 becomes 195 and Galileo 12 becomes 262.
				// Empty slots stay 0.
				if (satType == SatelliteType.stGLONASS && iSV1 < 65)
					iModOrder = 64;
				if (satType == SatelliteType.stBEIDOU && iSV1 < 191)
					iModOrder = 190;
				if (satType == SatelliteType.stGALILEO && iSV1 < 33)
					iModOrder = 250;

				// pass info off to delegates
				OnSatellites(satType, iSV1 + iModOrder, dAz1, dElev1, iSNR1, iSV2 > 0 ? iSV2 + iModOrder : 0, dAz2, dElev2, iSNR2, iSV3 > 0 ? iSV3 + iModOrder : 0, dAz3, dElev3, iSNR3,
					iSV4 > 0 ? iSV4 + iModOrder : 0, dAz4, dElev4, iSNR4, bFirstGSVSentence, bLastGSVSentence);
			}
		}

		/// <summary>
		/// Reads course from field 1 and speed from field 7 of a VTG sentence. The flags record
		/// whether field 2 is "T" and field 8 is "K"; the angle goes out in radians and the speed
		/// is unchanged.
		/// </summary>
		public void ParseGPVTG(string sentence)
		{
			if (OnDirectionSpeed != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 10)
				{
					if (vSentenceParts[1].Length > 0 && vSentenceParts[2].Length > 0 && 
						vSentenceParts[7].Length > 0 && vSentenceParts[8].Length > 0)
					{
						double dAngle = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1]);
						dAngle = MIRITIA.Core.Utility.DegreesToRadians(dAngle);
						bool bDirection = (vSentenceParts[2] == "T");
						double dSpeed = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[7]);
						bool bSpeed = (vSentenceParts[8] == "K");

						OnDirectionSpeed(bDirection, dAngle, bSpeed, dSpeed);
					}
				}
			}
		}

		/// <summary>
		/// Reads pitch, roll, tilt and orientation from fields 2 to 5, converting each from degrees
		/// to radians.
		/// </summary>
		private void ParseGEPOSE(string sentence)
		{
			if (OnSensorPosition != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 9)
				{
					if (vSentenceParts[1].Length > 0 && vSentenceParts[2].Length > 0 && vSentenceParts[3].Length > 0)
					{
						double dPitch = MIRITIA.Core.Utility.DegreesToRadians(MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[2]));
						double dRoll = MIRITIA.Core.Utility.DegreesToRadians(MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3]));
						double dTilt = MIRITIA.Core.Utility.DegreesToRadians(MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[4]));
						double dOrientation = MIRITIA.Core.Utility.DegreesToRadians(MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[5]));
						// The interference flag is true when field 7 is "0".
						bool bInterference = (vSentenceParts[7] == "0");

						OnSensorPosition(dPitch, dRoll, dTilt, dOrientation, bInterference);
					}
				}
			}
		}

		private void ParseGEGND(string sentence)
		{
			if (this.m_bUseCompassPosition)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 10)
				{
					if (vSentenceParts[3].Length > 0 && vSentenceParts[4].Length > 0 && vSentenceParts[5].Length > 0)
					{
						double dLat = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[3]) * Math.PI / 180.0;
						double dLon = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[4]) * Math.PI / 180.0;
						double dH = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[5]);

						// Fields 3 to 5 hold decimal degrees and height, as in ParseGEREF.
						OnPositionGround?.Invoke(dLat, dLon, dH);
					}
					else if (OnInvalidPosition != null)
						OnInvalidPosition();
				}
			}
		}

		/// <summary>
		/// Passes an RTCM payload carried after two comma fields. Field 1 gives the stated byte
		/// count, and the message group is always 0 here.
		/// </summary>
		private void ParseGERTCM(string sentence, int iMsgType)
		{
			if (OnRTCM31 != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 3)
				{
					int iBytes = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[1]);
					int iPos;
					byte[] vData;
					// Drops text up to and including the second comma, so commas inside the
					// payload are kept in the data.
					for (int i = 1; i <= 2; i++)
					{
						iPos = sentence.IndexOf(',');
						if (iPos < 0)
							break;
						sentence = sentence.Substring(iPos + 1);
					}
					// Code page 437 is single-byte, so each remaining character becomes exactly
					// one byte.
					vData = System.Text.Encoding.GetEncoding(437).GetBytes(sentence);
					OnRTCM31(0, iMsgType, iBytes, vData);
				}
			}
		}

		/// <summary>
		/// Handles $GPACC: field 1 goes out in the horizontal OnRMS slot, and the other slots are
		/// zero.
		/// </summary>
		private void ParseGPACCURACY(string sentence)
		{
			if (OnRMS != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 2)
				{
					float dAccuracy = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[1]);
					OnRMS(0, 0, dAccuracy, 0);
				}
			}
		}

		/// <summary>
		/// Reads a PLEIR RTP base position from fields 5 to 7. The base name is passed as an empty
		/// string.
		/// </summary>
		public void ParseAlrinorReferenceBase(string sentence)
		{
			if (OnReferencePosition != null)
			{
				string[] vSentenceParts = sentence.Split(new char[] { ',' });
            
				if (vSentenceParts.Length >= 8)
				{
					// Example: "-4030.5" has its sign removed, splits into 40 degrees and 30.5
					// minutes (40.50833 degrees), and is negated before the radian conversion.
					int iSign = 1;
					// Alrinor coordinates carry a leading '-' sign instead of a hemisphere letter.
					// The sign is removed before the fixed-width ddmm or dddmm split, and applied
					// again afterwards.
					if (vSentenceParts[5][0] == '-')
					{
						iSign = -1;
						vSentenceParts[5] = vSentenceParts[5].Substring(1);
					}
					double dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[5].Substring(0, 2));
					double dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[5].Substring(2));
					double dLat = iSign * (dDegrees + dMin / 60.0) * Math.PI / 180.0;

					iSign = 1;
					if (vSentenceParts[6][0] == '-')
					{
						iSign = -1;
						vSentenceParts[6] = vSentenceParts[6].Substring(1);
					}
					dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[6].Substring(0, 3));
					dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[6].Substring(3));
					double dLon = iSign * (dDegrees + dMin / 60.0) * Math.PI / 180.0;

					double dH = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[7]);
                
					OnReferencePosition(dLat, dLon, dH, "");
				}
			}
		}

		/// <summary>
		/// Reads two battery fields. An empty field gives -1, and a value is multiplied by ten, so
		/// "8" becomes 80.
		/// </summary>
		public void ParseAlrinorBattery(string sentence)
		{
			if (OnBatteryLevel != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
                
				if (vSentenceParts.Length >= 5)
				{
					int iBatteryA = -1;
					int iBatteryB = -1;

					if (vSentenceParts[3].Length > 0)
						iBatteryA = Convert.ToInt32(vSentenceParts[3]) * 10;
					if (vSentenceParts[4].Length > 0)
						iBatteryB = Convert.ToInt32(vSentenceParts[4]) * 10;

					OnBatteryLevel(iBatteryA, iBatteryB);
				}
			}
		}

		/// <summary>
		/// Handles an accepted GGA on the PLEIR path. It raises no position, only satellite count
		/// and base name, and it stores the last GGA text and the correction age whether or not
		/// anyone is subscribed.
		/// </summary>
		public void ParseAlrinorGPGGA(string sentence)
		{
			m_sLastGGA = sentence;

			string[] vSentenceParts = this.GetWords(sentence);
			if (vSentenceParts.Length >= 15)
			{
				short iUsedSatellites;

				string sBase = vSentenceParts[14];
							
				if (vSentenceParts[7].Length > 0)
					iUsedSatellites = Convert.ToInt16(vSentenceParts[7]);
				else
					iUsedSatellites = 0;

				// The correction age is rounded up to whole seconds. For example, 1.2 becomes 2.
				// ParseAlrinorPOS later reads this stored value.
				if (vSentenceParts[13].Length > 0)
					m_iAGE = (short) Math.Ceiling(MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[13]));
				else
					m_iAGE = -1;

				// The base name from field 14 may be an empty string.
				OnUsedSatellites?.Invoke(iUsedSatellites);
				OnBaseName?.Invoke(sBase);
			}
		}

		/// <summary>
		/// Chooses whether ParseAlrinorPOS sends its position to OnPositionGround (true) or to
		/// OnPosition (false, the default).
		/// </summary>
		public bool AlrinorPOSPositionGround
		{
			get
			{
				return m_bAlrinorPOSPositionGround;
			}
			set
			{
				m_bAlrinorPOSPositionGround = value;
			}
		}


		/// <summary>
		/// Handles PLEIR POS sentences. Field 10 selects the layout: "5" carries time, quality,
		/// covariance, position and RMS, while "7" carries only covariance. Any other value is
		/// ignored.
		/// </summary>
		public void ParseAlrinorPOS(string sentence)
		{
			if (OnPosition != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);

				if (vSentenceParts.Length >= 15)
				{
					if (vSentenceParts[10] == "5")	// Alrinor GPGGA like GPS solutions
					{
						// Field 2 is hhmmss.fff and field 3 is ddmmyy. The year is taken from the
						// current UTC clock. Digits after the point are read as a whole number of
						// milliseconds, so ".123" gives 123 ms, with no padding as in ParseGPGGA.
						DateTime dt = System.DateTime.Now.ToUniversalTime();
						if (vSentenceParts[2].Length > 0 && vSentenceParts[3].Length > 0)
						{
							int iHours = Convert.ToInt32(vSentenceParts[2].Substring(0, 2));
							int iMinutes = Convert.ToInt32(vSentenceParts[2].Substring(2, 2));
							int iSeconds = Convert.ToInt32(vSentenceParts[2].Substring(4, 2));
							int iMiliSeconds = 0;
							if (vSentenceParts[2].Length > 7)
								iMiliSeconds = Convert.ToInt32(vSentenceParts[2].Substring(7));

							int iDay = Convert.ToInt32(vSentenceParts[3].Substring(0, 2));
							int iMonth = Convert.ToInt32(vSentenceParts[3].Substring(2, 2));
							int iYear = Convert.ToInt32(vSentenceParts[3].Substring(4, 2));

							dt = new DateTime(dt.Year, iMonth, iDay, iHours, iMinutes, iSeconds, iMiliSeconds);
						}

						// OnQuality's second argument is taken from m_iAGE, the age last stored by
						// ParseAlrinorGPGGA, so a GGA must come before this sentence for the age
						// to be current.
						short iUsedSatellites = m_iAGE;
						if (vSentenceParts[5].Length > 0)
							Convert.ToInt16(vSentenceParts[5]);

						// Both a three-digit code and a single digit are accepted for most states;
						// for example "254" and "2" both map to RTK fixed. Any code not listed
						// stays unknown.
						GPSFixQuality eQuality = GPSFixQuality.fqUnknown;
						if (vSentenceParts[7].Length > 0)
						{
							if (vSentenceParts[7][0] == '0')
								eQuality = GPSFixQuality.fqUnknown;
							else if (vSentenceParts[7] == "254" || vSentenceParts[7] == "2")
								eQuality = GPSFixQuality.fqRTKFixed;
							else if (vSentenceParts[7] == "253" || vSentenceParts[7] == "1")
								eQuality = GPSFixQuality.fqRTKFloat;
							else if (vSentenceParts[7] == "255" || vSentenceParts[7] == "3")
								eQuality = GPSFixQuality.fqAutonomous;
							else if (vSentenceParts[7] == "252" || vSentenceParts[7] == "5")
								eQuality = GPSFixQuality.fqQuickFix;
							else if (vSentenceParts[7] == "6")
								eQuality = GPSFixQuality.fqStartConvergencePPP;
							else if (vSentenceParts[7] == "7")
								eQuality = GPSFixQuality.fqEndConvergencePPP;
						}

						// Covariance goes out in field order 13 to 18 as XX, XY, XZ, YY, YZ and
						// ZZ, and only when all six fields are present.
						if (vSentenceParts[13].Length > 0 && vSentenceParts[14].Length > 0 && vSentenceParts[15].Length > 0 &&
							vSentenceParts[16].Length > 0 && vSentenceParts[17].Length > 0 && vSentenceParts[18].Length > 0)
						{
							double dCovXX = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[13]);
							double dCovXY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[14]);
							double dCovXZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[15]);
							double dCovYY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[16]);
							double dCovYZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[17]);
							double dCovZZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[18]);

							OnCovarianceFactors?.Invoke(dCovXX, dCovXY, dCovXZ, dCovYY, dCovYZ, dCovZZ);
						}
						
						double dLat, dLon, dH;
						bool isValidPosition = false;
						// Latitude and longitude carry a leading '-' instead of a hemisphere
						// letter and use the same ddmm/dddmm split as ParseAlrinorReferenceBase.
						// Field 21 is the height.
						if (vSentenceParts[19].Length > 0 && vSentenceParts[20].Length > 0 && vSentenceParts[21].Length > 0)
						{
							int iSign = 1;
							if (vSentenceParts[19][0] == '-')
							{
								iSign = -1;
								vSentenceParts[19] = vSentenceParts[19].Substring(1);
							}
							double dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[19].Substring(0, 2));
							double dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[19].Substring(2));
							dLat = iSign * (dDegrees + dMin / 60.0) * Math.PI / 180.0;

							iSign = 1;
							if (vSentenceParts[20][0] == '-')
							{
								iSign = -1;
								vSentenceParts[20] = vSentenceParts[20].Substring(1);
							}
							dDegrees = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[20].Substring(0, 3));
							dMin = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[20].Substring(3));
							dLon = iSign * (dDegrees + dMin / 60.0) * Math.PI / 180.0;

							dH = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[21]);
							isValidPosition = true;
						}
						else
						{
							dLat = 0;
							dLon = 0;
							dH = 0;
						}


						if (isValidPosition)
						{
							// AlrinorPOSPositionGround sends the position to OnPositionGround
							// instead of OnPosition.
							if (m_bAlrinorPOSPositionGround)
								OnPositionGround?.Invoke(dLat, dLon, dH);
							else
								OnPosition(dLat, dLon, dH);

							// Quality goes out on both the valid and the invalid path, but on the
							// invalid path only if OnInvalidPosition has a subscriber.
							OnQuality?.Invoke(eQuality, iUsedSatellites, dt);
						}
						else if (OnInvalidPosition != null)
						{
							OnInvalidPosition();
							OnQuality?.Invoke(eQuality, iUsedSatellites, dt);
						}

						// RMS is sent even when the position fields were empty. The horizontal
						// value is the larger of fields 22 and 23.
						double dxRMS = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[22]);
						double dyRMS = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[23]);
						float dHRMS = (float) Math.Max(dxRMS, dyRMS);
						float dvRMS = (float) MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[24]);
						
						OnRMS?.Invoke((float) dxRMS, (float) dyRMS, dHRMS, dvRMS);

					}
					else if (vSentenceParts[10] == "7")	// Alrinor RTKFIXED solutions
					{
						
						// The RTK-fixed layout only refreshes covariance, with the same field
						// positions as the "5" layout.
						if (vSentenceParts[13].Length > 0 && vSentenceParts[14].Length > 0 && vSentenceParts[15].Length > 0 &&
							vSentenceParts[16].Length > 0 && vSentenceParts[17].Length > 0 && vSentenceParts[18].Length > 0)
						{
							double dCovXX = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[13]);
							double dCovXY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[14]);
							double dCovXZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[15]);
							double dCovYY = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[16]);
							double dCovYZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[17]);
							double dCovZZ = MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[18]);

							OnCovarianceFactors?.Invoke(dCovXX, dCovXY, dCovXZ, dCovYY, dCovYZ, dCovZZ);
						}
					}
				}
			}
		}

		/// <summary>
		/// Derives combined sigmas from the per-axis values in fields 20 to 22 of a TPV sentence
		/// and reports them through OnDOP.
		/// </summary>
		public void ParseAlrinorTPV(string sentence)
		{
			if (OnPosition != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 26)
				{
					float dxSigma = (float)MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[20]);
					float dySigma = (float)MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[21]);
					float dvSigma = (float)MIRITIA.Core.StringConverter.StringToDouble(vSentenceParts[22]);

					// Example: x 0.03 and y 0.04 give horizontal 0.05, and with vertical 0.12 the
					// combined value is 0.13.
					float dhSigma = (float) Math.Sqrt((double)(dxSigma*dxSigma + dySigma*dySigma));
					float dpSigma = (float) Math.Sqrt((double)(dhSigma*dhSigma + dvSigma*dvSigma));
					
					// Arguments by position: horizontal, x, y, GDOP flag true, combined.
					OnDOP?.Invoke(dhSigma, dxSigma, dySigma, true, dpSigma);
				}
			}
		}

		/// <summary>
		/// Passes on field 6 of a PLEIR MSG sentence. Because the split is on commas, any text
		/// after a comma inside the message is lost.
		/// </summary>
		public void ParseAlrinorMessage(string sentence)
		{
			if (OnMessage != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 7)
				{
					if (vSentenceParts[6].Length > 0)
					{
						OnMessage(vSentenceParts[6]);
					}
				}
			}
		}

		/// <summary>
		/// Like ParseGERTCM, but group, type and byte count come from fields 2 to 4, and the
		/// payload starts after the fifth comma.
		/// </summary>
		public void ParseAlrinorRTCM31(string sentence)
		{
			if (OnRTCM31 != null)
			{
				string[] vSentenceParts = this.GetWords(sentence);
				if (vSentenceParts.Length >= 6)
				{
					int iMsgGroup = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[2]);
					int iMsgType = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[3]);
					int iBytes = MIRITIA.Core.StringConverter.StringToInt(vSentenceParts[4]);
					int iPos;
					byte[] vData;
					// Cutting at commas instead of using split fields keeps any commas that belong
					// to the payload.
					for (int i = 1; i <= 5; i++)
					{
						iPos = sentence.IndexOf(',');
						if (iPos < 0)
							break;
						sentence = sentence.Substring(iPos + 1);
					}
					vData = System.Text.Encoding.GetEncoding(437).GetBytes(sentence);
					OnRTCM31(iMsgGroup, iMsgType, iBytes, vData);
				}
			}
		}

		/// <summary>
		/// Gives the stored GGA as "$...*hh" with a recomputed checksum but no line end; it returns
		/// an empty string when none is stored.
		/// </summary>
		public string LastGGA
		{
			get
			{
				if (this.m_sLastGGA.Length > 0)
					return this.m_sLastGGA + "*" + GetChecksum(this.m_sLastGGA);
				return "";
			}
		}

		/// <summary>
		/// Clears the stored GGA, so LastGGA returns an empty string until the next GGA is parsed.
		/// </summary>
		public void ResetLastGGA()
		{
			this.m_sLastGGA = "";
		}

		/// <summary>
		/// Split keeps empty fields, so ",," gives an empty entry and field indexes stay aligned
		/// with the sentence layout.
		/// </summary>
		private string[] GetWords(string sentence)
		{
			return sentence.Split(new char[] { ',' });
		}

		/// <summary>
		/// Used by ParseBasic: the checksum is computed up to the first '*' and compared with all
		/// the text after that '*'. Sentences of six characters or fewer are refused.
		/// </summary>
		private bool IsValidNMEA(string sentence)
		{
			if (sentence.Length > 6)
			{
                string sChecksum = GetChecksum(sentence);
				// GetChecksum gives uppercase hex, so a checksum written in lowercase letters does
				// not match.
				return (sChecksum.Length > 0 && sentence.Substring(sentence.IndexOf('*') + 1) == sChecksum);
            }
			return false;
		}

		/// <summary>
		/// Used by Parse: the '*' must sit exactly three from the end, and the checksum covers the
		/// bytes after the first '$' or '@' up to that '*'.
		/// </summary>
		private bool IsValidGENMEA(string sentence, out int iStart)
		{
			iStart = -1;
			if (sentence.Length > 6 && sentence[sentence.Length - 3] == '*')
			{
				string sChecksum = sentence.Substring(sentence.Length - 2);
                // The start index comes back even when the checksum fails, but the caller only
                // uses it when validation succeeds.
                string sMyCS = GetChecksumExt2(sentence.Substring(0, sentence.Length - 3), 36, 64, out iStart);
                return (sChecksum.Length > 0 && sChecksum == sMyCS);
            }
			return false;
		}

		/// <summary>
		/// Same framing as IsValidGENMEA, but only '$' can open the checksummed region.
		/// </summary>
		private bool IsValidAlrinorNMEA(string sentence)
		{
			if (sentence.Length > 6 && sentence[sentence.Length - 3] == '*')
			{
				string sChecksum = sentence.Substring(sentence.Length - 2);
				// The leading part before '$' is ignored, so noise bytes in front of a sentence do
				// not affect the check.
				string sMyCS = GetChecksumExt(sentence.Substring(0, sentence.Length - 3), 36);
				return (sChecksum.Length > 0 && sChecksum == sMyCS);
            }
			return false;
		}

		/// <summary>
		/// XORs the characters after a '$' or '@' up to the first '*', and returns two uppercase
		/// hex digits, or an empty string when there is no start character.
		/// </summary>
		private string GetChecksum(string sentence)
		{
			int iCS = 0;
			bool bStart = false;
            string sCopy = sentence;

            for (int i = 0; i < sCopy.Length; i++)
			{
                char c = sCopy[i];
				// A later '$' or '@' is left out of the XOR, but the sum built so far is kept.
				if (c == '$' || c == '@')
				{
					bStart = true;
				}
				else if (c == '*')
					break;
				else if (bStart)
				{
					// XOR with 0 leaves the value unchanged, so starting from the first character
					// gives the same result as plain XOR.
					if (iCS == 0)
						iCS = Convert.ToByte(c);
					else
						iCS = iCS ^ Convert.ToByte(c);
				}
			}
			// Example: for "$AB" the XOR of 0x41 and 0x42 is 0x03, which gives "03".
			if (bStart)
				return iCS.ToString("X2");
			return "";
		}

		/// <summary>
		/// Byte-level XOR after the first occurrence of bStartCharacter. Any later occurrence of
		/// that byte is included in the sum. The input has no "*hh" part.
		/// </summary>
		private string GetChecksumExt(string sentence, byte bStartCharacter)
		{
			int iCS = 0;
			bool bStart = false;
			foreach (byte bb in System.Text.Encoding.GetEncoding(437).GetBytes(sentence))
			{
				// Only the first start byte opens the region; from then on every byte is summed.
				if (bb == bStartCharacter && !bStart)
				{
					bStart = true;
				}
				else if (bStart)
				{
					if (iCS == 0)
						iCS = bb;
					else
						iCS = iCS ^ bb;
				}
			}
			if (bStart)
				return iCS.ToString("X2");
			return "";
		}

        /// <summary>
        /// Same XOR as GetChecksumExt, but either of two start bytes opens the region, and the
        /// opening position is returned in iStart.
        /// </summary>
        private string GetChecksumExt2(string sentence, byte bStartCharacter1, byte bStartCharacter2, out int iStart)
		{
            iStart = -1;
			int iCS = 0;
			bool bStart = false;
            int iIndex = -1;
			foreach (byte bb in System.Text.Encoding.GetEncoding(437).GetBytes(sentence))
			{
                iIndex++;
                // With code page 437 each character is one byte, so iIndex matches the character
                // position in the string.
                if (bb == bStartCharacter1 || bb == bStartCharacter2)
				{
                    if (!bStart)
                    {
                        bStart = true;
                        iStart = iIndex;
                        continue;
                    }
                }
				// After the region is open, a later start byte is no longer skipped; it falls
				// through to here and is XORed like any other byte.
				if (bStart)
				{
					if (iCS == 0)
						iCS = bb;
					else
						iCS = iCS ^ bb;
				}
			}
			// When neither start byte occurs, iStart stays -1 and the empty result fails the
			// comparison in IsValidGENMEA.
			if (bStart)
				return iCS.ToString("X2");
			return "";
		}
	}
}
