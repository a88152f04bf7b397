/*
 * Reads and writes one XML settings file in the app's personal settings folder: instrument
 * profiles, Bluetooth devices, GSM providers, NTRIP servers with their mountpoints, and the NMEA
 * output port. The constructor must run first on a new install, because it creates the working
 * file from a bundled template, and every other load or save does nothing while that file is
 * missing. Each operation loads the whole document, edits or reads one section, and saves it back.
 * Profile loading goes through small Load* helpers for each child element, and saving goes through
 * matching Save* helpers that write the same attribute names. Static lookups map brand and model
 * constants to instrument IDs and give default antennas and SBAS display text.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

using MIRITIA;
using MIRITIA.Core;
using MIRITIA.Communication;
using Zenith_manager_Android.Profile;
using Zenith_Manager_Android.GPS;
using Zenith_Manager_Android.Instruments;
using Zenith_Manager_Android.Utils;
using MIRITIA.Instruments.GPS;
using MIRITIA.Topo.GPS;

namespace Zenith_Manager_Android.Instruments
{
	/// <summary>
	/// Profile store built on InstrumentsProfilesConsts, whose BRAND_, MODEL_ and ID_ constants are
	/// used here unqualified. Instance methods use the folder cached in _sPath, while static
	/// methods read the Path property again on each call; both give the same folder.
	/// </summary>
	public class InstrumentsProfiles : InstrumentsProfilesConsts
	{
		/// <summary>
		/// Settings folder captured once by the constructor. LoadProfilesList, SaveProfilesList and
		/// UpdateActiveProfile combine it with PROFILES_FILENAME instead of reading Path again.
		/// </summary>
		string _sPath;
		/// <summary>
		/// Working file that every load and save reads and rewrites. Only Initialize creates it, by
		/// copying INSTRUMENTS_FILENAME, so its first contents and element layout come from that
		/// template.
		/// </summary>
		const string PROFILES_FILENAME = "MyInstruments.xml";
		/// <summary>
		/// Template copied from the Android assets into the settings folder. After the first copy
		/// to PROFILES_FILENAME it is only read again if the working file is deleted.
		/// </summary>
		const string INSTRUMENTS_FILENAME = "Instruments.xml";

        /// <summary>
        /// _sPath has to be assigned before Initialize runs, because Initialize builds every file
        /// path from it.
        /// </summary>
        public InstrumentsProfiles()
		{
			_sPath = Path;
			Initialize();
		}
        /// <summary>
        /// Folder made from the personal folder path plus the ApplicationDocument.APP_DATA_SETTINGS
        /// subfolder. Each read checks the folder and creates it when missing, so callers can
        /// combine a file name with it without checking first.
        /// </summary>
        private static string Path
        {
            get
            {
                string sPath = System.IO.Path.Combine(GNSSUtils.GetPersonalFolderPath(), ApplicationDocument.APP_DATA_SETTINGS);
                // Directory.CreateDirectory also creates missing parent folders. The returned
                // DirectoryInfo is not needed; only the side effect matters.
                if (!Directory.Exists(sPath))
                {
                    DirectoryInfo info = Directory.CreateDirectory(sPath);
                }
                return sPath;
            }
        }

        /// <summary>
        /// First-run setup, which does nothing once MyInstruments.xml exists. Otherwise it makes
        /// sure Instruments.xml is in the settings folder, copying it from the app assets if
        /// needed, then copies it to MyInstruments.xml and may seed the provider and NTRIP lists.
        /// </summary>
        private void Initialize()
		{
			if (!File.Exists(System.IO.Path.Combine(_sPath, PROFILES_FILENAME)))
			{
                // Copy file from Assets if available
                if (!File.Exists(System.IO.Path.Combine(_sPath, INSTRUMENTS_FILENAME)))
                {
                    // This asset copy is outside any try block, so an exception from opening the
                    // asset or creating the file leaves the constructor. The nested using blocks
                    // close the output stream before the asset stream.
                    using (Stream instruFile = MainActivity.AppActivity.Resources.Assets.Open(INSTRUMENTS_FILENAME))
                    {
                        using (FileStream uploadFileStream = File.Create(System.IO.Path.Combine(_sPath, INSTRUMENTS_FILENAME)))
                        {
                            instruFile.CopyTo(uploadFileStream);
                        }
                    }
                }

                // Checked again because the asset copy above may have just created the template.
                // Everything that follows runs inside a try block with an empty catch, so a failed
                // copy or a failed seed is ignored.
                if (File.Exists(System.IO.Path.Combine(_sPath, INSTRUMENTS_FILENAME)))
                { 
                    try
                    {
                        // The false argument means File.Copy refuses to overwrite. That cannot
                        // happen here, because this branch is reached only when MyInstruments.xml
                        // did not exist.
                        File.Copy(System.IO.Path.Combine(_sPath, INSTRUMENTS_FILENAME), System.IO.Path.Combine(_sPath, PROFILES_FILENAME), false);

                        // CultureInfo.DisplayName is text for people to read, and its wording
                        // depends on the UI language. So this branch runs only when the current
                        // culture's display name is exactly that string.
                        if (CultureInfo.CurrentCulture.DisplayName == "Spanish (Spain)")
                        {
                            Zenith_manager_Android.Profile.GSMProvider provider = new Zenith_manager_Android.Profile.GSMProvider();
                            provider.Name = "Recomendado";
                            provider.APN = "servidor";
                            System.Collections.ArrayList lst = new System.Collections.ArrayList();
                            lst.Add(provider);
                            // This must run after File.Copy. SaveProvidersList and
                            // SaveNTRIPServersList return without doing anything if
                            // MyInstruments.xml does not exist yet. The provider list becomes
                            // exactly the single entry built above.
                            SaveProvidersList(lst);
                            // Passing an empty list makes SaveNTRIPServersList remove every
                            // existing MyNTRIPServer child under the first NTRIPServers element.
                            // No server in the list matches any of them, and there are none to
                            // append.
                            InstrumentsProfiles.SaveNTRIPServersList(new ArrayList());
                        }
                    }
                    catch
                    {

                    }
                }
            }
		}

		#region Instruments list
		/// <summary>
		/// Appends the parsed GPS rover and base profiles to lst, which is not cleared first. It
		/// returns the index in lst of the last appended profile whose Current flag is set, or -1
		/// if there is none. IDInstrument 0 loads every profile; any other value keeps only
		/// profiles with that ID. Example: lst already holds 2 entries and the file has one rover
		/// with Current="True"; that rover is added at index 2, and 2 is returned.
		/// </summary>
		public int LoadProfilesList(List<Zenith_manager_Android.Profile.InstrumentProfile> lst, int IDInstrument = 0)
        {
            int iCurrent = -1;
			if (File.Exists(System.IO.Path.Combine(_sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, XmlDocument.Load does not fetch external DTDs or entities that
				// the file refers to.
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(_sPath, PROFILES_FILENAME));
					// GetElementsByTagName matches Instrument elements at any depth in the
					// document, not only under Instruments.
					XmlNodeList nl = doc.GetElementsByTagName("Instrument");
					if (nl != null)
					{
						switch (nl.Count)
						{
							default :
								int nIndex = 0;
								while (nIndex < nl.Count)
								{
									XmlNode item = nl.Item(nIndex);
									bool bErr = false;
									Zenith_manager_Android.Profile.InstrumentType iType = Zenith_manager_Android.Profile.InstrumentType.itGPSRover;
									int iIDInstrument = 0;
									// If the Type attribute is missing, the profile keeps the
									// rover default. A Type value outside the three known names
									// sets bErr, and that element is skipped.
									XmlNode att = item.Attributes.GetNamedItem("Type");
									if (att != null)
									{
										if (att.Value == "GPSRover")
											iType = Zenith_manager_Android.Profile.InstrumentType.itGPSRover;
										else
											if (att.Value == "GPSBase")
											iType = Zenith_manager_Android.Profile.InstrumentType.itGPSBase;
										else
											if (att.Value == "TotalStation")
											iType = Zenith_manager_Android.Profile.InstrumentType.itTotalStation;
										else
											bErr = true;
									}
									// IDInstrument is required. Without it the element is skipped
									// even when Name and Type are present.
									att = item.Attributes.GetNamedItem("IDInstrument");
									if (att != null)
									{
										iIDInstrument = StringConverter.StringToInt(att.Value);
									}
									else
									{
										bErr = true;
									}

									att = item.Attributes.GetNamedItem("Name");
									// Name is also required. The element is skipped when Name is
									// missing or an error flag was set above.
									if (att != null && !bErr)
									{
										Zenith_manager_Android.Profile.InstrumentProfile instrument;
										// Only GPS types produce an object. TotalStation passes
										// the type check but gets no object, so total-station
										// entries are never added to lst.
										if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover)
											instrument = new InstrumentProfileGPS(true);
										else if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
											instrument = new InstrumentProfileGPS(false);
										else
											instrument = null;
										if (instrument != null)
										{
											instrument.Name = att.Value;
											instrument.IDInstrument = iIDInstrument;
											att = item.Attributes.GetNamedItem("Current");
											// Only the exact text "True" marks a profile as
											// current. "true", "1" or a missing attribute all read
											// as false.
											instrument.Current = (att != null && att.Value == "True") ? true : false;
											int j = 0;
											// Children are matched by element name, so their order
											// in the file does not matter. Unknown child names are
											// ignored. If a helper meets a missing required
											// attribute it throws, the outer catch ends the whole
											// load, and profiles added so far stay in lst.
											while (j < item.ChildNodes.Count)
											{
												if (item.ChildNodes[j].Name == "GSMModemSettings")
												{
													LoadCommSettings(item.ChildNodes[j], ref instrument.ComSettings);
												}
												else
													if (item.ChildNodes[j].Name == "GPSSettings")
												{
													// The type check guards the cast to
													// InstrumentProfileGPS. Every object reaching this
													// point is a rover or a base, so the check always
													// passes here.
													if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover || iType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
														LoadGPSSettings(item.ChildNodes[j], ref ((InstrumentProfileGPS)instrument).GPSSettings);
												}
												else
													if (item.ChildNodes[j].Name == "RTKSettings")
												{
													if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover || iType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
														LoadRTKSettings(item.ChildNodes[j], ref ((InstrumentProfileGPS)instrument).RTKSettings);
												}
												else
													if (item.ChildNodes[j].Name == "GPSAntenna")
												{
													if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover || iType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
														LoadGPSAntenna(item.ChildNodes[j], ref ((InstrumentProfileGPS)instrument).AntennaSettings);
												}
												else
													if (item.ChildNodes[j].Name == "BaseGPSPosition")
												{
													// BaseGPSPosition is read only for bases. If a rover
													// element has one, it is ignored.
													if (iType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
														LoadGPSPosition(item.ChildNodes[j], ref ((InstrumentProfileGPS)instrument).BaseGPSPosition);
												}
												j++;
											}
                                            // The filter runs after the element is fully parsed.
                                            // Unmatched profiles are built and then thrown away.
                                            if(IDInstrument == 0 || IDInstrument == instrument.IDInstrument)
                                            { 
											    lst.Add(instrument);
                                                // The index is counted against the whole lst,
                                                // including entries that were there before the call.
                                                // A later Current profile overwrites an earlier one.
                                                if (instrument.Current)
                                                    iCurrent = lst.Count - 1;
                                            }
										}
									}
									nIndex++;
								}
								break;
						}
					}
				}
				catch
				{
				}
			}
            // Returns -1 when the file is missing, cannot be parsed, has no matching current
            // profile, or fails before one is added.
            return iCurrent;
		}

		/// <summary>
		/// Replaces every GPSRover, GPSBase and TotalStation element with one element per entry in
		/// lst, appended under the first Instruments element. Instrument elements with no Type, or
		/// with any other Type, are kept. Nothing happens if the file is missing, and any exception
		/// skips the save.
		/// </summary>
		public void SaveProfilesList(List<Zenith_manager_Android.Profile.InstrumentProfile> lst)
		{
			if (File.Exists(System.IO.Path.Combine(_sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
                int iCurrentID = 0;
				try
				{
					doc.Load(System.IO.Path.Combine(_sPath, PROFILES_FILENAME));
					XmlNodeList nl = doc.GetElementsByTagName("Instrument");
					if (nl != null)
					{
						XmlElement elem;
						XmlAttribute att;
                        XmlNode item;

                        int k = 0;
                        // The list from GetElementsByTagName is live, so removing a node shifts
                        // the following ones down. k is therefore advanced only when the current
                        // node is kept. Example: with types [GPSRover, Other, GPSBase], k stays 0,
                        // moves to 1, stays 1, and ends with only "Other" left.
                        while (k < nl.Count)
                        {
                            item = nl.Item(k);
                            XmlNode att1 = item.Attributes.GetNamedItem("Type");
                            if(att1 != null)
                            {
                                // RemoveAll clears the node's attributes and children before it is
                                // taken out of its parent. Only the second call changes what is
                                // saved.
                                if (att1.Value == "GPSRover" || att1.Value == "GPSBase" || att1.Value == "TotalStation")
                                {
                                    item.RemoveAll();
                                    item.ParentNode.RemoveChild(item);
                                }
                                else
                                    k++;
                            }
                            else
                                k++;
                        }
                        
						nl = doc.GetElementsByTagName("Instruments");
						if (nl != null)
						{
							// New profiles go under the first Instruments element only. If there
							// is none, item is null, AppendChild throws, the catch skips doc.Save,
							// and the file is left unchanged.
							item = nl.Item(0);
							int j = 0;
							while (j < lst.Count)
							{
								Zenith_manager_Android.Profile.InstrumentProfile instrument = lst[j];
								elem = doc.CreateElement("Instrument");
								att = doc.CreateAttribute("Type");
								// Writes the same three Type strings that LoadProfilesList
								// recognises. Any other InstrumentType leaves the attribute with
								// whatever value CreateAttribute gives it.
								if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover)
									att.Value = "GPSRover";
								else if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
									att.Value = "GPSBase";
								else if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itTotalStation)
									att.Value = "TotalStation";

								elem.Attributes.Append(att);
								att = doc.CreateAttribute("Name");
								att.Value = instrument.Name;
								elem.Attributes.Append(att);
								att = doc.CreateAttribute("IDInstrument");
								att.Value = instrument.IDInstrument.ToString();
								elem.Attributes.Append(att);
								att = doc.CreateAttribute("Current");
                                if(instrument.Current)
								    att.Value = "True";
								else
                                    att.Value = "False";
                                elem.Attributes.Append(att);

                                if (instrument.Current)
                                    iCurrentID = instrument.IDInstrument;
                                
								// Children are written as GSMModemSettings, GPSSettings,
								// RTKSettings, GPSAntenna and then BaseGPSPosition. Load matches
								// them by name, so this order is only the layout of the file. The
								// GPS sections cast to InstrumentProfileGPS, so rover and base
								// entries must be that type.
								SaveCommSettings(doc, elem, instrument.ComSettings);
								// The flag tells SaveGPSSettings to write Latitude and Longitude
								// only for the NMEA simulation instrument ID.
								if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
									instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
									SaveGPSSettings(doc, elem, ((InstrumentProfileGPS)instrument).GPSSettings, instrument.IDInstrument == ID_GPS_NMEA_SIMULATION);
								if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
                                    instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
									SaveRTKSettings(doc, elem, ((InstrumentProfileGPS)instrument).RTKSettings);
								if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
									instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
									SaveGPSAntenna(doc, elem, ((InstrumentProfileGPS)instrument).AntennaSettings);
								// Only bases get a BaseGPSPosition child, which matches the rule
								// LoadProfilesList uses when reading.
								if (instrument.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
									SaveGPSPosition(doc, elem, ((InstrumentProfileGPS)instrument).BaseGPSPosition);

								XmlNode newelem = item.AppendChild(elem);
								j++;
							}
						}
					}
					// The file is saved only when every step above succeeded. An exception leaves
					// the file as it was before the call.
					doc.Save(System.IO.Path.Combine(_sPath, PROFILES_FILENAME));
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Rewrites the settings children of one Instrument element in place. The element must have
		/// the same Current flag, Name, Type and IDInstrument as profile. Its attributes are not
		/// changed. Nothing is written if no element matches or the file is missing.
		/// </summary>
		public void UpdateActiveProfile(Zenith_manager_Android.Profile.InstrumentProfile profile)
		{
			if (File.Exists(System.IO.Path.Combine(_sPath, PROFILES_FILENAME)))
			{
				// These are the same Type strings SaveProfilesList writes. The attribute
				// comparison below depends on them being identical.
				string sType = "";
				if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover)
					sType = "GPSRover";
				else if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
					sType = "GPSBase";
				else if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itTotalStation)
					sType = "TotalStation";

				string sIDInstrument = profile.IDInstrument.ToString();

                string sCurrent;
                if (profile.Current)
                    sCurrent = "True";
                else
                    sCurrent = "False";

                XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(_sPath, PROFILES_FILENAME));
					XmlNodeList nl = doc.GetElementsByTagName("Instrument");
					if (nl != null)
					{
						for (int i = 0; i < nl.Count; i++)
						{
							XmlNode item = nl.Item(i);
							XmlNode id_current = item.Attributes.GetNamedItem("Current");
                            XmlNode item_name = item.Attributes.GetNamedItem("Name");
                            XmlNode item_type = item.Attributes.GetNamedItem("Type");
							XmlNode id_intstrument = item.Attributes.GetNamedItem("IDInstrument");
							// All four attributes must be present and equal. For example, a
							// profile with Current set to false does not match an element that is
							// saved as Current="True", even if its name, type and ID all match.
							if(id_current != null)
							{ 
                                if (id_current.Value == sCurrent && item_name != null)
                                {
                                    if (item_name.Value == profile.Name && item_type != null)
                                    {
                                        if (item_type.Value == sType && id_intstrument != null)
                                        {
                                            if (id_intstrument.Value == sIDInstrument)
                                            {
                                                // Removing ChildNodes[0] until none are left clears
                                                // text and comment nodes as well as settings
                                                // elements. The attributes stay, so the element
                                                // keeps its identity.
                                                while (item.HasChildNodes)
                                                { 
                                                    XmlNode nret = item.RemoveChild(item.ChildNodes[0]);
                                                }

                                                // The Save* helpers are called in the same order as
                                                // in SaveProfilesList, so an updated element has the
                                                // same layout as a newly written one.
                                                SaveCommSettings(doc, item, profile.ComSettings);
                                                if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
                                                    profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
                                                    SaveGPSSettings(doc, item, ((InstrumentProfileGPS)profile).GPSSettings, profile.IDInstrument == ID_GPS_NMEA_SIMULATION);
                                                if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
                                                    profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
                                                    SaveRTKSettings(doc, item, ((InstrumentProfileGPS)profile).RTKSettings);
                                                if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSRover ||
                                                    profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
                                                    SaveGPSAntenna(doc, item, ((InstrumentProfileGPS)profile).AntennaSettings);
                                                if (profile.InstrumentType == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
                                                    SaveGPSPosition(doc, item, ((InstrumentProfileGPS)profile).BaseGPSPosition);

                                                // The file is saved and the loop stops at the first
                                                // match. Later elements with the same four
                                                // attributes are left unchanged.
                                                doc.Save(System.IO.Path.Combine(_sPath, PROFILES_FILENAME));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
						}
					}
				 
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// UpdateFrequency, CutOffAngle, DOPThreshold and UseGlonass must be present. A missing one
		/// makes .Value throw, and that ends the caller's whole load. The numbers are parsed as int
		/// and narrowed to short.
		/// </summary>
		void LoadGPSSettings(XmlNode item, ref GPSSettings settings)
		{
			settings.UpdateFrequency = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("UpdateFrequency").Value);
			settings.CutOffAngle = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("CutOffAngle").Value);
			settings.DOPThresold = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("DOPThreshold").Value);
			settings.UseGlonass = item.Attributes.GetNamedItem("UseGlonass").Value == "True";
			// The optional attributes below change a setting only when they are present. When one
			// is missing, the field keeps the value it already had in the settings object.
			if (item.Attributes.GetNamedItem("LogDataPP") != null)
				settings.LogDataPP = item.Attributes.GetNamedItem("LogDataPP").Value == "True";
			if (item.Attributes.GetNamedItem("LoggingRate") != null)
				settings.LoggingRate = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("LoggingRate").Value);
			if (item.Attributes.GetNamedItem("UseBeiDou") != null)
				settings.UseBeiDou = item.Attributes.GetNamedItem("UseBeiDou").Value == "True";
			if (item.Attributes.GetNamedItem("UseGalileo") != null)
				settings.UseGalileo = item.Attributes.GetNamedItem("UseGalileo").Value == "True";
			if (item.Attributes.GetNamedItem("UseSBAS") != null)
				settings.UseSBAS = item.Attributes.GetNamedItem("UseSBAS").Value == "True";
			if (item.Attributes.GetNamedItem("PPFileType") != null)
				settings.PPFileType = (TPPFileType)StringConverter.StringToInt(item.Attributes.GetNamedItem("PPFileType").Value);
			// Coordinates are read only when both Latitude and Longitude exist. SaveGPSSettings
			// writes them only for the NMEA simulation instrument.
			if(item.Attributes.GetNamedItem("Latitude") != null)
            {
                if (item.Attributes.GetNamedItem("Longitude") != null)
                {
                    settings.Latitude = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Latitude").Value);
		            settings.Longitude = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Longitude").Value);
                    // SettedCoords is set only when at least one coordinate is non-zero. For
                    // example, 40.4 and -3.7 set it; 0 and 0 leave the flag unchanged.
                    if (settings.Latitude != 0.0 || settings.Longitude != 0.0)
                        settings.SettedCoords = true;
                }
            }
            if (item.Attributes.GetNamedItem("PPMemoryType") != null)
				settings.PPMemoryType = (PPMemoryType)StringConverter.StringToInt(item.Attributes.GetNamedItem("PPMemoryType").Value);
        }

		/// <summary>
		/// Only PortType is optional. COMPort, BTDevice, BaudRate, Parity, DataBits, StopBits,
		/// BTAddress and BTPIN must all exist, or .Value throws and the caller's load stops. The
		/// attribute names match SaveCommSettings exactly.
		/// </summary>
		void LoadCommSettings(XmlNode item, ref CommSettings settings)
		{
			if (item.Attributes.GetNamedItem("PortType") != null)
				settings.PortType = (MIRITIA.Communication.PortType)StringConverter.StringToInt(item.Attributes.GetNamedItem("PortType").Value);
			settings.COMPort = item.Attributes.GetNamedItem("COMPort").Value;
			settings.BTDevice = item.Attributes.GetNamedItem("BTDevice").Value;
			settings.BaudRate = StringConverter.StringToInt(item.Attributes.GetNamedItem("BaudRate").Value);
			settings.Parity = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("Parity").Value);
			settings.DataBits = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("DataBits").Value);
			settings.StopBits = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("StopBits").Value);
			settings.BTAddress = item.Attributes.GetNamedItem("BTAddress").Value;
			settings.BTPIN = item.Attributes.GetNamedItem("BTPIN").Value;
		}
		
		/// <summary>
		/// Fills the RTK settings, including the nested Provider and NTRIPServer objects. Device,
		/// the provider fields, the server fields, CurrentMountpoint and MessageType are required.
		/// The other attributes are optional: some fall back to fixed defaults, and the rest keep
		/// the value already in settings.
		/// </summary>
		void LoadRTKSettings(XmlNode item, ref RTKSettings settings)
		{
			settings.RTKDevice = (RTKDevice)StringConverter.StringToInt(item.Attributes.GetNamedItem("Device").Value);
			settings.Provider.Name = item.Attributes.GetNamedItem("ProviderName").Value;
			settings.Provider.APN = item.Attributes.GetNamedItem("APN").Value;
			settings.Provider.UserID = item.Attributes.GetNamedItem("User").Value;
			settings.Provider.Password = item.Attributes.GetNamedItem("Password").Value;
			settings.Provider.PIN = item.Attributes.GetNamedItem("PIN").Value;
			// If AllowRoaming is missing, it is set to false explicitly instead of keeping the
			// previous value. UseBaseID, RTCM31, SendGPUID and ExtraSafe are handled the same way
			// further down.
			if (item.Attributes.GetNamedItem("AllowRoaming") != null)
				settings.Provider.AllowRoaming = item.Attributes.GetNamedItem("AllowRoaming").Value == "True";
			else
				settings.Provider.AllowRoaming = false;

			settings.NTRIPServer.Name = item.Attributes.GetNamedItem("ServerName").Value;
			settings.NTRIPServer.IP = item.Attributes.GetNamedItem("ServerIP").Value;
			settings.NTRIPServer.Port = item.Attributes.GetNamedItem("Port").Value;
			settings.NTRIPServer.UserID = item.Attributes.GetNamedItem("NUser").Value;
			settings.NTRIPServer.Password = item.Attributes.GetNamedItem("NPassword").Value;
			if (item.Attributes.GetNamedItem("NetworkMode") != null)
				settings.NTRIPServer.NetworkMode = (NetworkMode)StringConverter.StringToInt(item.Attributes.GetNamedItem("NetworkMode").Value);
			if (item.Attributes.GetNamedItem("Protocol") != null)
				settings.NTRIPServer.Protocol = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("Protocol").Value);
			if (item.Attributes.GetNamedItem("Speed") != null)
				settings.NTRIPServer.Speed = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("Speed").Value);
			if (item.Attributes.GetNamedItem("Connection") != null)
				settings.NTRIPServer.Connection = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("Connection").Value);
			if (item.Attributes.GetNamedItem("Service") != null)
				settings.NTRIPServer.ServiceProvider = item.Attributes.GetNamedItem("Service").Value;

			settings.CurrentMountpoint = item.Attributes.GetNamedItem("CurrentMountpoint").Value;
			settings.MessageType = (RTKMessageType)StringConverter.StringToInt(item.Attributes.GetNamedItem("MessageType").Value);
			if (item.Attributes.GetNamedItem("RadioChannel") != null)
				settings.RadioChannel = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("RadioChannel").Value);
			if (item.Attributes.GetNamedItem("RadioMode") != null)
				settings.RadioMode = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("RadioMode").Value);
			if (item.Attributes.GetNamedItem("RadioSpacing") != null)
				settings.RadioSpacing = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("RadioSpacing").Value);
			if (item.Attributes.GetNamedItem("RadioPower") != null)
				settings.RadioPower = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("RadioPower").Value);
			if (item.Attributes.GetNamedItem("RadioFrequencyList") != null)
				settings.RadioFrequenceList = item.Attributes.GetNamedItem("RadioFrequencyList").Value;
			if (item.Attributes.GetNamedItem("BaseID") != null)
				settings.BaseID = item.Attributes.GetNamedItem("BaseID").Value;
			if (item.Attributes.GetNamedItem("GPRSPort") != null)
				settings.GPRSPort = (short)StringConverter.StringToInt(item.Attributes.GetNamedItem("GPRSPort").Value);
			if (item.Attributes.GetNamedItem("GPRSDevice") != null)
				settings.GPRSDevice = (RTKDeviceModel)StringConverter.StringToInt(item.Attributes.GetNamedItem("GPRSDevice").Value);
			if (item.Attributes.GetNamedItem("NetworkType") != null)
				settings.NetworkType = (RTKNetworkType)StringConverter.StringToInt(item.Attributes.GetNamedItem("NetworkType").Value);
			if(item.Attributes.GetNamedItem("UseBaseID") != null)
				settings.UseBaseID = item.Attributes.GetNamedItem("UseBaseID").Value == "True";
			else
				settings.UseBaseID = false;
			if (item.Attributes.GetNamedItem("RadioExtBaudRate") != null)
				settings.RadioExtBaudRate = StringConverter.StringToInt(item.Attributes.GetNamedItem("RadioExtBaudRate").Value);
			if(item.Attributes.GetNamedItem("RTCM31Protocol") != null)
				settings.RTCM31 = item.Attributes.GetNamedItem("RTCM31Protocol").Value == "True";
            else
				settings.RTCM31 = false;
            // This depends on RTCM31 having been read just above. When RTCM31ProcessMode is
            // missing, RTCM31 set to true gives HorizontalVertical and false gives None.
            if (item.Attributes.GetNamedItem("RTCM31ProcessMode") != null)
				settings.RTCM31ProcessMode = (RTCM31ProcessMode)StringConverter.StringToInt(item.Attributes.GetNamedItem("RTCM31ProcessMode").Value);
            else if(settings.RTCM31)
				settings.RTCM31ProcessMode = RTCM31ProcessMode.HorizontalVertical;
            else
                settings.RTCM31ProcessMode = RTCM31ProcessMode.None;
            // Unlike the other flags, a missing RTCM1025Protocol reads as true. So older files
            // without it load with RTCM 1025 enabled.
            if (item.Attributes.GetNamedItem("RTCM1025Protocol") != null)
				settings.RTCM1025 = item.Attributes.GetNamedItem("RTCM1025Protocol").Value == "True";
			else
				settings.RTCM1025 = true;
            if (item.Attributes.GetNamedItem("SendGPUID") != null)
				settings.SendGPUID = item.Attributes.GetNamedItem("SendGPUID").Value == "True";
			else
				settings.SendGPUID = false;
			// The two GPUID text fields default to empty strings, not null, when their attributes
			// are missing.
			if (item.Attributes.GetNamedItem("GPUIDJobID") != null)
				settings.GPUIDJobID = item.Attributes.GetNamedItem("GPUIDJobID").Value;
			else
				settings.GPUIDJobID = "";
			if (item.Attributes.GetNamedItem("GPUIDUserID") != null)
				settings.GPUIDUserID = item.Attributes.GetNamedItem("GPUIDUserID").Value;
			else
				settings.GPUIDUserID = "";
			if(item.Attributes.GetNamedItem("ExtraSafe") != null)
				settings.UseRTKExtraSafe = item.Attributes.GetNamedItem("ExtraSafe").Value == "True";
			else
				settings.UseRTKExtraSafe = false;
		}

		/// <summary>
		/// AntennaModel, OffsetL1, OffsetL2 and Height are required. PoleType falls back to
		/// TPoleType.Default when missing. Numbers are parsed with StringConverter.StringToDouble,
		/// which reads the values that SaveGPSAntenna writes.
		/// </summary>
		void LoadGPSAntenna(XmlNode item, ref GPSAntenna settings)
		{
			settings.Model = item.Attributes.GetNamedItem("AntennaModel").Value;
			settings.OffsetL1 = StringConverter.StringToDouble(item.Attributes.GetNamedItem("OffsetL1").Value);
			settings.OffsetL2 = StringConverter.StringToDouble(item.Attributes.GetNamedItem("OffsetL2").Value);
			settings.Height = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Height").Value);
			if(item.Attributes.GetNamedItem("PoleType") != null)
				settings.PoleType = (TPoleType)StringConverter.StringToInt(item.Attributes.GetNamedItem("PoleType").Value);
			else
				settings.PoleType = TPoleType.Default;
		}
		
		/// <summary>
		/// All three attributes are required. Only base profiles reach this helper.
		/// </summary>
		void LoadGPSPosition(XmlNode item, ref GPSPosition position)
		{
			position.Latitude = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Latitude").Value);
			position.Longitude = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Longitude").Value);
			position.Height = StringConverter.StringToDouble(item.Attributes.GetNamedItem("Height").Value);
		}
		
		/// <summary>
		/// Appends one GPSSettings element under root. Flags are written as "True" or "False", the
		/// spellings LoadGPSSettings compares against. Every attribute except Latitude and
		/// Longitude is always written, so files saved by this helper satisfy the required
		/// attributes on load.
		/// </summary>
		void SaveGPSSettings(XmlDocument doc, XmlNode root, GPSSettings settings, bool IsNMEASimulation)
		{
			XmlElement elem = doc.CreateElement("GPSSettings");
			XmlAttribute att = doc.CreateAttribute("UpdateFrequency");
			att.Value = settings.UpdateFrequency.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("CutOffAngle");
			att.Value = settings.CutOffAngle.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("DOPThreshold");
			att.Value = settings.DOPThresold.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("UseGlonass");
            if (settings.UseGlonass)
			    att.Value = "True";
			else
                att.Value = "False";
            elem.Attributes.Append(att);
			att = doc.CreateAttribute("LogDataPP");
			if (settings.LogDataPP)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("LoggingRate");
			att.Value = settings.LoggingRate.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("UseBeiDou");
			if (settings.UseBeiDou)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("UseGalileo");
			if (settings.UseGalileo)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("UseSBAS");
			if (settings.UseSBAS)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("PPFileType");
			// Enums are stored as the text of their number after a cast to short. The loader turns
			// them back with StringToInt and an enum cast, so the numeric value of each enum
			// member must stay the same for saved files to load correctly.
			att.Value = ((short)settings.PPFileType).ToString();
			elem.Attributes.Append(att);
            // Coordinates are written only for the NMEA simulation profile. They are formatted
            // with the number format from StringConverter.nfs.nfi, not with the current culture.
            if (IsNMEASimulation)
            {
                att = doc.CreateAttribute("Latitude");
                att.Value = settings.Latitude.ToString(StringConverter.nfs.nfi);
                elem.Attributes.Append(att);
                att = doc.CreateAttribute("Longitude");
                att.Value = settings.Longitude.ToString(StringConverter.nfs.nfi);
                elem.Attributes.Append(att);
            }
            att = doc.CreateAttribute("PPMemoryType");
			att.Value = ((short)settings.PPMemoryType).ToString();
			elem.Attributes.Append(att);
			XmlNode item = root.AppendChild(elem);
		}
		
		/// <summary>
		/// Writes the GSMModemSettings child that LoadCommSettings reads. All nine attributes are
		/// always written, so the required ones are present on reload.
		/// </summary>
		void SaveCommSettings(XmlDocument doc, XmlNode root, CommSettings settings)
		{
			XmlElement elem = doc.CreateElement("GSMModemSettings");
			XmlAttribute att = doc.CreateAttribute("PortType");
			att.Value = ((short)settings.PortType).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("COMPort");
			att.Value = settings.COMPort;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("BTDevice");
			att.Value = settings.BTDevice;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("BaudRate");
			att.Value = settings.BaudRate.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Parity");
			att.Value = settings.Parity.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("DataBits");
			att.Value = settings.DataBits.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("StopBits");
			att.Value = settings.StopBits.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("BTAddress");
			att.Value = settings.BTAddress;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("BTPIN");
			att.Value = settings.BTPIN;
			elem.Attributes.Append(att);
			XmlNode item = root.AppendChild(elem);
		}
		
		/// <summary>
		/// Writes every attribute that LoadRTKSettings reads, including the optional ones. A file
		/// saved by this helper therefore never falls back to the load defaults. Attribute order is
		/// not significant, because lookups are by name.
		/// </summary>
		void SaveRTKSettings(XmlDocument doc, XmlNode root, RTKSettings settings)
		{
			XmlElement elem = doc.CreateElement("RTKSettings");
			XmlAttribute att = doc.CreateAttribute("Device");
			att.Value = ((short)settings.RTKDevice).ToString();
			elem.Attributes.Append(att);
			// Provider and NTRIP server credentials are stored as plain attribute text, the same
			// way LoadRTKSettings reads them back.
			att = doc.CreateAttribute("ProviderName");
			att.Value = settings.Provider.Name;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("APN");
			att.Value = settings.Provider.APN;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("User");
			att.Value = settings.Provider.UserID;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Password");
			att.Value = settings.Provider.Password;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("PIN");
			att.Value = settings.Provider.PIN;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("AllowRoaming");
			if(settings.Provider.AllowRoaming)
				att.Value = "True";
			else 
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("ServerName");
			att.Value = settings.NTRIPServer.Name;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("ServerIP");
			att.Value = settings.NTRIPServer.IP;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Port");
			att.Value = settings.NTRIPServer.Port;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("NUser");
			att.Value = settings.NTRIPServer.UserID;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("NPassword");
			att.Value = settings.NTRIPServer.Password;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("CurrentMountpoint");
			att.Value = settings.CurrentMountpoint;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("NetworkMode");
			att.Value = ((short)settings.NTRIPServer.NetworkMode).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Protocol");
			att.Value = settings.NTRIPServer.Protocol.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Speed");
			att.Value = settings.NTRIPServer.Speed.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Connection");
			att.Value = settings.NTRIPServer.Connection.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Service");
			att.Value = settings.NTRIPServer.ServiceProvider;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("MessageType");
			att.Value = ((short)settings.MessageType).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioChannel");
			att.Value = settings.RadioChannel.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioFrequencyList");
			att.Value = settings.RadioFrequenceList;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("BaseID");
			att.Value = settings.BaseID;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioMode");
			att.Value = settings.RadioMode.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioSpacing");
			att.Value = settings.RadioSpacing.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioPower");
			att.Value = settings.RadioPower.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("GPRSPort");
			att.Value = settings.GPRSPort.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("GPRSDevice");
			att.Value = ((short)settings.GPRSDevice).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("NetworkType");
			att.Value = ((short)settings.NetworkType).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("UseBaseID");
			if(settings.UseBaseID)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RadioExtBaudRate");
			att.Value = settings.RadioExtBaudRate.ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RTCM31Protocol");
			if(settings.RTCM31)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RTCM31ProcessMode");
			att.Value = ((short)settings.RTCM31ProcessMode).ToString();
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("SendGPUID");
			if(settings.SendGPUID)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("GPUIDJobID");
			att.Value = settings.GPUIDJobID;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("GPUIDUserID");
			att.Value = settings.GPUIDUserID;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("ExtraSafe");
			if(settings.UseRTKExtraSafe)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("RTCM1025Protocol");
			if(settings.RTCM1025)
				att.Value = "True";
			else
				att.Value = "False";
			elem.Attributes.Append(att);
			XmlNode item = root.AppendChild(elem);
		}
		
		/// <summary>
		/// Doubles are written with StringConverter.nfs.nfi. PoleType is written as a short number,
		/// which LoadGPSAntenna casts back to TPoleType.
		/// </summary>
		void SaveGPSAntenna(XmlDocument doc, XmlNode root, GPSAntenna settings)
		{
			XmlElement elem = doc.CreateElement("GPSAntenna");
			XmlAttribute att = doc.CreateAttribute("AntennaModel");
			att.Value = settings.Model;
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("OffsetL1");
			att.Value = settings.OffsetL1.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("OffsetL2");
			att.Value = settings.OffsetL2.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Height");
			att.Value = settings.Height.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("PoleType");
			att.Value = ((short)settings.PoleType).ToString();
			elem.Attributes.Append(att);
			XmlNode item = root.AppendChild(elem);
		}
		
		/// <summary>
		/// Writes the base position with the same number format as the antenna values.
		/// LoadGPSPosition needs all three attributes.
		/// </summary>
		void SaveGPSPosition(XmlDocument doc, XmlNode root, GPSPosition position)
		{
			XmlElement elem = doc.CreateElement("BaseGPSPosition");
			XmlAttribute att = doc.CreateAttribute("Latitude");
			att.Value = position.Latitude.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Longitude");
			att.Value = position.Longitude.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			att = doc.CreateAttribute("Height");
			att.Value = position.Height.ToString(StringConverter.nfs.nfi);
			elem.Attributes.Append(att);
			XmlNode item = root.AppendChild(elem);
		}

		/// <summary>
		/// Returns -1 for any type, brand or model pair without an ID. Alrinor GNSS and HITARGET
		/// bases always give -1.
		/// </summary>
		public static int GetInstrumentID(Zenith_manager_Android.Profile.InstrumentType type, string sBrand, string sModel)
		{
			// The instrument type is checked first, then the brand, then the model. Each level
			// ends with a -1 fallback, so an unknown type, brand or model falls through to -1
			// without throwing.
			if (type == Zenith_manager_Android.Profile.InstrumentType.itGPSRover)
			{
				if (sBrand == BRAND_NMEA)
				{
					if (sModel == MODEL_GPS_NMEA_GENERIC)
						return ID_GPS_NMEA_GENERIC;
                    else if (sModel == MODEL_GPS_NMEA_SIMULATION)
                        return ID_GPS_NMEA_SIMULATION;
                    else if (sModel == MODEL_GPS_NMEA_GPSHW)
                        return ID_GPS_NMEA_GPSHW;
                    else
						return -1;
				}
				else
					if (sBrand == BRAND_PREXISO)
				{
					if (sModel == MODEL_GPS_PREXISO_GNSS)
						return ID_GPS_PREXISO_GNSS;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_ZALNOLIX)
				{
					if (sModel == MODEL_GPS_ZALNOLIX_ZENITH15)
						return ID_GPS_ZALNOLIX_ZENITH15;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH20)
						return ID_GPS_PREXISO_GNSS;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH25)
						return ID_GPS_ZALNOLIX_ZENITH25;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH35)
						return ID_GPS_ZALNOLIX_ZENITH35;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH35PRO)
						return ID_GPS_ZALNOLIX_ZENITH35PRO;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_ALRINOR)
				{
					return -1;
				}
				else
					if (sBrand == BRAND_STONEX)
				{
					if (sModel == MODEL_GPS_STONEX_S10)
						return ID_GPS_STONEX_S10;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_HITARGET)
				{
					if (sModel == MODEL_GPS_HITARGET_QBOX8)
						return ID_GPS_HITARGET_QBOX8;
					else
						return -1;
				}
				else
					return -1;
			}
			else
				if (type == Zenith_manager_Android.Profile.InstrumentType.itGPSBase)
			{
				// The base branch repeats the rover brand checks, except that it has no HITARGET
				// case. That brand therefore falls to the final -1 for bases.
				if (sBrand == BRAND_NMEA)
				{
					if (sModel == MODEL_GPS_NMEA_GENERIC)
						return ID_GPS_NMEA_GENERIC;
                    else if (sModel == MODEL_GPS_NMEA_SIMULATION)
                        return ID_GPS_NMEA_SIMULATION;
                    else if (sModel == MODEL_GPS_NMEA_GPSHW)
                        return ID_GPS_NMEA_GPSHW;
                    else
						return -1;
				}
				else
					if (sBrand == BRAND_PREXISO)
				{
					if (sModel == MODEL_GPS_PREXISO_GNSS)
						return ID_GPS_PREXISO_GNSS;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_ZALNOLIX)
				{
					if (sModel == MODEL_GPS_ZALNOLIX_ZENITH15)
						return ID_GPS_ZALNOLIX_ZENITH15;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH20)
						return ID_GPS_PREXISO_GNSS;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH25)
						return ID_GPS_ZALNOLIX_ZENITH25;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH35)
						return ID_GPS_ZALNOLIX_ZENITH35;
					else if (sModel == MODEL_GPS_ZALNOLIX_ZENITH35PRO)
						return ID_GPS_ZALNOLIX_ZENITH35PRO;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_ALRINOR)
				{
					return -1;
				}
				else
					if (sBrand == BRAND_STONEX)
				{
					if (sModel == MODEL_GPS_STONEX_S10)
						return ID_GPS_STONEX_S10;
					else
						return -1;
				}
				else
					return -1;
			}
			else
				if (type == Zenith_manager_Android.Profile.InstrumentType.itTotalStation)
			{
				// Total stations use their own brand and model constants. Several models can map
				// to one protocol ID.
				if (sBrand == BRAND_TPSMANUAL)
				{
					if (sModel == MODEL_TPS_MANUAL)
						return ID_TPS_MANUAL;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_ZALNOLIX)
				{
					if (sModel == MODEL_TPS_ZALNOLIX_ZTS600)
						return ID_TPS_ZALNOLIX_GSIONLINE;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM2030)
						return ID_TPS_ZALNOLIX_GEOCOM;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM2550)
						return ID_TPS_ZALNOLIX_GEOCOM_ZOOM2550;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM80)
						return ID_TPS_ZALNOLIX_ZOOM80;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM90)
						return ID_TPS_ZALNOLIX_ZOOM90;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZIPP20)
						return ID_TPS_ZALNOLIX_ZIPP20;
					else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM40)
						return ID_TPS_ZALNOLIX_ZOOM40;
                    else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM90BTLR)
                        return ID_TPS_ZALNOLIX_ZOOM90_BTLR;
                    else if (sModel == MODEL_TPS_ZALNOLIX_ZOOM80BTLR)
                        return ID_TPS_ZALNOLIX_ZOOM80_BTLR;
                    else
                        return -1;
				}
				else
					if (sBrand == BRAND_ALRINOR)
				{
					// Two model names lead to the same ID, so they are treated the same from here
					// on.
					if (sModel == MODEL_TPS_ALRINOR_FLEXLINE || sModel == MODEL_TPS_ALRINOR_GEOCOM)
						return ID_TPS_ALRINOR_GEOCOM;
					else if (sModel == MODEL_TPS_ALRINOR_FLEXLINEPLUS)
						return ID_TPS_ALRINOR_FLEXLINEPLUS;
					else if (sModel == MODEL_TPS_ALRINOR_GSIONLINE)
						return ID_TPS_ALRINOR_GSIONLINE;
					else if (sModel == MODEL_TPS_ALRINOR_GEOCOMAUTO)
						return ID_TPS_ALRINOR_GEOCOMAUTO;
                    else if (sModel == MODEL_TPS_ALRINOR_1200)
                        return ID_TPS_ALRINOR_GEOCOM_1200;
                    else
                        return -1;
				}
				else
					if (sBrand == BRAND_SOKKIA)
				{
					if (sModel == MODEL_TPS_SOKKIA_SET)
						return ID_TPS_SOKKIA_SET;
					else if (sModel == MODEL_TPS_SOKKIA_BASIC)
						return ID_TPS_SOKKIA_BASIC;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_NIKON)
				{
					if (sModel == MODEL_TPS_NIKON)
						return ID_TPS_NIKON_STANDARD;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_TOPCON)
				{
					if (sModel == MODEL_TPS_TOPCON_GTS)
						return ID_TPS_TOPCON_GTS;
					else if (sModel == MODEL_TPS_TOPCON_GPT)
						return ID_TPS_TOPCON_GPT;
					else if (sModel == MODEL_TPS_TOPCON_GPT_MOTORIZED)
						return ID_TPS_TOPCON_GPT_MOTORIZED;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_PENTAX)
				{
					if (sModel == MODEL_TPS_PENTAX_BASIC)
						return ID_TPS_PENTAX_BASIC;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_TRIMBLE)
				{
					if (sModel == MODEL_TPS_TRIMBLE_5600)
						return ID_TPS_TRIMBLE_5600;
					else
						return -1;
				}
				else
					if (sBrand == BRAND_GEODIMETER)
				{
					if (sModel == MODEL_TPS_GEODIMETER_600)
						return ID_TPS_GEODIMETER_600;
					else
						return -1;
				}
				else
					return -1;
			}
			else
				if (type == Zenith_manager_Android.Profile.InstrumentType.itLaserDisto)
			{
				// Laser distance meters, echo sounders and locators each have a short
				// brand-and-model table with a -1 fallback.
				if (sBrand == BRAND_ALRINOR)
				{
					if (sModel == MODEL_LASERDISTO_ALRINOR_DISTO)
						return ID_LASERDISTO_ALRINOR_DISTO;
                    else if (sModel == MODEL_LASERDISTO_ALRINOR_DISTO_BLE)
                        return ID_LASERDISTO_ALRINOR_DISTO_BLE;
                    else
						return -1;
				}
                else
                if (sBrand == BRAND_BOSCH)
                {
                    if (sModel == MODEL_LASERDISTO_BOSCH_GLM)
                        return ID_LASERDISTO_BOSCH_DISTO;
                    else
                        return -1;
                }
                else
					return -1;
			}
			else
				if (type == Zenith_manager_Android.Profile.InstrumentType.itESounder)
			{
				if (sBrand == BRAND_OHMEX)
				{
					if (sModel == MODEL_OHMEX_SONARMITE)
						return ID_ESOUNDER_OHMEX_SONARMITE;
					else
						return -1;
				}
                else
                if (sBrand == BRAND_ESOUNDER_SIMULATION)
                {
                    if (sModel == MODEL_ESOUNDER_SIMULATION)
                        return ID_ESOUNDER_SIMULATION;
                    else
                        return -1;
                }
                else
					return -1;
			}
			else
				if (type == Zenith_manager_Android.Profile.InstrumentType.itLocator)
			{
				if (sBrand == BRAND_EZICAT)
				{
					if (sModel == MODEL_LOCATOR_EZICAT)
						return ID_LOCATOR_EZICAT;
					else
						return -1;
				}
				else
					return -1;
			}
			else
				return -1;
		}

		/// <summary>
		/// Fills lstAntennas with exactly one default antenna for the given ID. Both offsets are
		/// 0.0 and Height is left unset. Two of the IDs get their own model names; every other ID,
		/// including unknown ones and -1, gets CUSTOM_ANTENNA.
		/// </summary>
		public static void GetAntennaDetails(int iID, List<Zenith_manager_Android.Profile.GPSAntenna> lstAntennas)
		{
            // The list is cleared first, so the caller always ends up with exactly one entry,
            // whatever it held before.
            lstAntennas.Clear();
            if (iID == ID_GPS_NMEA_GENERIC || iID == ID_GPS_NMEA_SIMULATION || iID == ID_GPS_NMEA_GPSHW)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "CUSTOM_ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
            else
			if (iID == ID_GPS_PREXISO_GNSS)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "CUSTOM_ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
			else if (iID == ID_GPS_ZALNOLIX_ZENITH15)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "ZENITH 15 GNSS";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
			else if (iID == ID_GPS_ZALNOLIX_ZENITH25)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "ZENITH 25 ZGNSS10 ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
			else if (iID == ID_GPS_ZALNOLIX_ZENITH35 || iID == ID_GPS_ZALNOLIX_ZENITH35PRO || iID == ID_GPS_STONEX_S10)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "CUSTOM_ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
			else if (iID == ID_GPS_HITARGET_QBOX8)
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "CUSTOM_ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
			else
			{
				Zenith_manager_Android.Profile.GPSAntenna antenna = new Zenith_manager_Android.Profile.GPSAntenna();
				antenna.Model = "CUSTOM_ANTENNA";
				antenna.OffsetL1 = 0.0;
				antenna.OffsetL2 = 0.0;
				lstAntennas.Add(antenna);
			}
		}
		#endregion

		#region Bluetooth devices list
		/// <summary>
		/// Appends one BTDevice object for each BTDevice element anywhere in the document. Entries
		/// with an empty name or empty MAC address are dropped. Errors end the load silently and
		/// keep whatever was already added.
		/// </summary>
		public static void LoadBTDevicesList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					// This searches by element name across the whole file, not only under
					// MyBTDevices. Attributes named BTDevice on GSMModemSettings are attributes,
					// not elements, so they do not match here.
					System.Xml.XmlNodeList nl = doc.GetElementsByTagName("BTDevice");
					if (nl != null)
					{
						for (int i = 0; i < nl.Count; i++)
						{
							System.Xml.XmlNode item = nl.Item(i);
							App.Gps.Settings.BTDevice devStored = new App.Gps.Settings.BTDevice();
							System.Xml.XmlNode att = item.Attributes.GetNamedItem("Name");
							if (att != null)
								devStored.DeviceName = att.Value;
							att = item.Attributes.GetNamedItem("PIN");
							if (att != null)
								devStored.BTPIN = att.Value;
							att = item.Attributes.GetNamedItem("IDInstrument");
							if (att != null)
								devStored.IDInstrument = att.Value;
							att = item.Attributes.GetNamedItem("BTAddress");
							if (att != null)
								devStored.MACAddress = att.Value;
							att = item.Attributes.GetNamedItem("Paired");
							// Convert.ToBoolean accepts "True" or "False" in any case, with spaces
							// around them. Any other text throws FormatException, which ends the
							// load at this device.
							if (att != null)
								devStored.Paired = Convert.ToBoolean(att.Value);
							// A device is kept only when both its name and its MAC address are
							// non-empty. Elements that have only a PIN or an ID are ignored.
							if (devStored.DeviceName.Length > 0)
							{
								if (devStored.MACAddress.Length > 0)
									lst.Add(devStored);
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Empties every MyBTDevices element and rewrites the first one from lst. Each entry in lst
		/// must be an App.Gps.Settings.BTDevice, or the cast throws and the file is not saved. If
		/// no MyBTDevices element exists, item is null, AppendChild throws for a non-empty list,
		/// and the save is skipped.
		/// </summary>
		public static void SaveBTDevicesList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					XmlNodeList nl = doc.GetElementsByTagName("MyBTDevices");
					if (nl != null)
					{
						XmlNode item;
						for (int i = 0; i < nl.Count; i++)
						{
							item = nl.Item(i);
							// RemoveAll drops the attributes as well as the children. Extra
							// MyBTDevices elements stay in the file but are left empty.
							item.RemoveAll();
						}

						item = nl.Item(0);
						XmlElement elem;
						XmlAttribute att;
						App.Gps.Settings.BTDevice dev;
						for (int i = 0; i < lst.Count; i++)
						{
							dev = (App.Gps.Settings.BTDevice)lst[i];
							elem = doc.CreateElement("BTDevice");
							att = doc.CreateAttribute("Name");
							att.Value = dev.DeviceName;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("PIN");
							att.Value = dev.BTPIN;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("IDInstrument");
							att.Value = dev.IDInstrument;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("BTAddress");
							att.Value = dev.MACAddress;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("Paired");
							// bool.ToString gives "True" or "False", which Convert.ToBoolean in
							// LoadBTDevicesList reads back.
							att.Value = dev.Paired.ToString();
							elem.Attributes.Append(att);
							XmlNode newelem = item.AppendChild(elem);
						}

					}
					doc.Save(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion

		#region GSM providers list
		/// <summary>
		/// Appends a GSMProvider for each MyProvider element in the file. Missing attributes keep
		/// the values from a new GSMProvider, and only providers with a non-empty name are added.
		/// </summary>
		public static void LoadProvidersList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					System.Xml.XmlNodeList nl = doc.GetElementsByTagName("MyProvider");
					if (nl != null)
					{
						switch (nl.Count)
						{
							default :
								int nIndex = 0;
								while (nIndex < nl.Count)
								{
									XmlNode item = nl.Item(nIndex);
									Zenith_manager_Android.Profile.GSMProvider provider = new Zenith_manager_Android.Profile.GSMProvider();
									XmlNode att = item.Attributes.GetNamedItem("Name");
									if (att != null)
										provider.Name = att.Value;
									att = item.Attributes.GetNamedItem("APN");
									if (att != null)
										provider.APN = att.Value;
									att = item.Attributes.GetNamedItem("User");
									if (att != null)
										provider.UserID = att.Value;
									att = item.Attributes.GetNamedItem("Password");
									if (att != null)
										provider.Password = att.Value;
									att = item.Attributes.GetNamedItem("PIN");
									if (att != null)
										provider.PIN = att.Value;
									att = item.Attributes.GetNamedItem("AllowRoaming");
									// Roaming is true only when the attribute is exactly "True".
									// When the attribute is missing, the constructor default is
									// kept.
									if (att != null)
										provider.AllowRoaming = att.Value == "True" ? true : false;
									// Elements with no Name or an empty Name are skipped. An entry
									// still needs a name to be added to the list.
									if (provider.Name.Length > 0)
									{
										lst.Add(provider);
									}
									nIndex++;
								}
								break;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Replaces every provider: each GSMProviders element is emptied, and the first one
		/// receives one MyProvider element per entry in lst. Entries must be GSMProvider objects.
		/// Initialize calls this to seed a list with one provider.
		/// </summary>
		public static void SaveProvidersList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					System.Xml.XmlNodeList nl = doc.GetElementsByTagName("GSMProviders");
					if (nl != null)
					{
						XmlNode item;
						for (int i = 0; i < nl.Count; i++)
						{
							item = nl.Item(i);
							item.RemoveAll();
						}

						item = nl.Item(0);
						XmlElement elem;
						XmlAttribute att;
						Zenith_manager_Android.Profile.GSMProvider provider;
						int nIndex = 0;
						while (nIndex < lst.Count)
						{
							provider = (Zenith_manager_Android.Profile.GSMProvider)lst[nIndex];
							elem = doc.CreateElement("MyProvider");
							att = doc.CreateAttribute("Name");
							att.Value = provider.Name;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("APN");
							att.Value = provider.APN;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("User");
							att.Value = provider.UserID;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("Password");
							att.Value = provider.Password;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("PIN");
							att.Value = provider.PIN;
							elem.Attributes.Append(att);
							att = doc.CreateAttribute("AllowRoaming");
							if(provider.AllowRoaming)
								att.Value = "True";
							else 
								att.Value = "False";
							elem.Attributes.Append(att);
							item.AppendChild(elem);
							nIndex++;
						}

					}
					doc.Save(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion

		#region NTRIP Servers list
		/// <summary>
		/// Appends an NTRIPServer for each MyNTRIPServer element in the file, reading the same
		/// attribute names SaveNTRIPServersList writes. Only servers with a non-empty name are
		/// added. Mountpoint children are not read here; LoadMountpointsList reads them.
		/// </summary>
		public static void LoadNTRIPServersList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					System.Xml.XmlNodeList nl = doc.GetElementsByTagName("MyNTRIPServer");
					if (nl != null)
					{
						switch (nl.Count)
						{
							default :
								int nIndex = 0;
								while (nIndex < nl.Count)
								{
									XmlNode item = nl.Item(nIndex);
									Zenith_manager_Android.Profile.NTRIPServer server = new Zenith_manager_Android.Profile.NTRIPServer();
									XmlNode att = item.Attributes.GetNamedItem("Name");
									if (att != null)
										server.Name = att.Value;
									att = item.Attributes.GetNamedItem("IP");
									if (att != null)
										server.IP = att.Value;
									att = item.Attributes.GetNamedItem("Port");
									if (att != null)
										server.Port = att.Value;
									att = item.Attributes.GetNamedItem("User");
									if (att != null)
										server.UserID = att.Value;
									att = item.Attributes.GetNamedItem("Password");
									if (att != null)
										server.Password = att.Value;
									att = item.Attributes.GetNamedItem("NetworkMode");
									if (att != null)
										server.NetworkMode = (NetworkMode)StringConverter.StringToInt(att.Value);
									att = item.Attributes.GetNamedItem("Protocol");
									if (att != null)
										server.Protocol = (short)StringConverter.StringToInt(att.Value);
									att = item.Attributes.GetNamedItem("Speed");
									if (att != null)
										server.Speed = (short)StringConverter.StringToInt(att.Value);
									att = item.Attributes.GetNamedItem("Connection");
									if (att != null)
										server.Connection = (short)StringConverter.StringToInt(att.Value);
									att = item.Attributes.GetNamedItem("Service");
									if (att != null)
										server.ServiceProvider = att.Value;
									if (server.Name.Length > 0)
									{
										lst.Add(server);
									}
									nIndex++;
								}
								break;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Merges lst into the first NTRIPServers element, matching servers by Name. Matched
		/// elements are updated in place, so their Mountpoints children survive. Elements with no
		/// match are removed, and servers left in lst are appended. Matched servers are removed
		/// from the caller's lst, so after the call it holds only the servers that were appended as
		/// new.
		/// </summary>
		public static void SaveNTRIPServersList(ArrayList lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					System.Xml.XmlNodeList nl = doc.GetElementsByTagName("NTRIPServers");
					if (nl != null)
					{
						// Only the first NTRIPServers element is used. Every child of it is cast
						// to XmlElement and must have a Name attribute, or the loop throws and the
						// file is not saved.
						XmlNode item = nl.Item(0);
						XmlElement newitem;
						XmlAttribute att;
						Zenith_manager_Android.Profile.NTRIPServer server;
						int nIndex = 0;
						// nIndex moves forward only when the current child is kept. A removed
						// child shifts the next one into the same index.
						while (nIndex < item.ChildNodes.Count)
						{
							newitem = (XmlElement)item.ChildNodes[nIndex];
							string sName = newitem.Attributes.GetNamedItem("Name").Value;
							server = null;
							for (int i = 0; i < lst.Count; i++)
							{
								Zenith_manager_Android.Profile.NTRIPServer srv = (Zenith_manager_Android.Profile.NTRIPServer)lst[i];
								if (srv.Name == sName)
								{
									server = srv;
									// Removing the match from lst means it is not appended again
									// by the loop below. This changes the list the caller passed
									// in.
									lst.Remove(srv);
									break;
								}
							}
							if (server != null)
							{
								// Attributes are updated by position, not by name. Indices 1 to 9
								// are taken to be IP, Port, User, Password, NetworkMode, Protocol,
								// Speed, Connection and Service, the order the append loop below
								// writes them in. Name stays at index 0.
								newitem.Attributes[1].Value = server.IP;
								newitem.Attributes[2].Value = server.Port;
								newitem.Attributes[3].Value = server.UserID;
								newitem.Attributes[4].Value = server.Password;
								// Missing trailing attributes are appended in order. Example: an
								// element with 5 attributes gets NetworkMode appended and then has
								// 6, so the Protocol test (more than 6) fails and Protocol is
								// appended too. This continues through Service, ending with all 10
								// attributes.
								if (newitem.Attributes.Count > 5)
								{
									newitem.Attributes[5].Value = ((short)server.NetworkMode).ToString();
								}
								else
								{
									att = doc.CreateAttribute("NetworkMode");
									att.Value = ((short)server.NetworkMode).ToString();
									XmlAttribute newatt = newitem.Attributes.Append(att);
								}
								if (newitem.Attributes.Count > 6)
								{
									newitem.Attributes[6].Value = server.Protocol.ToString();
								}
								else
								{
									att = doc.CreateAttribute("Protocol");
									att.Value = server.Protocol.ToString();
									XmlAttribute newatt = newitem.Attributes.Append(att);
								}
								if (newitem.Attributes.Count > 7)
								{
									newitem.Attributes[7].Value = server.Speed.ToString();
								}
								else
								{
									att = doc.CreateAttribute("Speed");
									att.Value = server.Speed.ToString();
									XmlAttribute newatt = newitem.Attributes.Append(att);
								}
								if (newitem.Attributes.Count > 8)
								{
									newitem.Attributes[8].Value = server.Connection.ToString();
								}
								else
								{
									att = doc.CreateAttribute("Connection");
									att.Value = server.Connection.ToString();
									XmlAttribute newatt = newitem.Attributes.Append(att);
								}
								if (newitem.Attributes.Count > 9)
								{
									newitem.Attributes[9].Value = server.ServiceProvider;
								}
								else
								{
									att = doc.CreateAttribute("Service");
									att.Value = server.ServiceProvider;
									XmlAttribute newatt = newitem.Attributes.Append(att);
								}

								nIndex++;
							}
							else
							{
								// RemoveChild takes out the unmatched server together with its
								// mountpoints. nIndex is not advanced, because the next child has
								// moved into this slot.
								XmlNode elemremove = item.RemoveChild(newitem);
							}
						}
						// The servers still in lst had no matching element, so each is appended as
						// a new MyNTRIPServer with all ten attributes in the standard order and no
						// mountpoints.
						nIndex = 0;
						while (nIndex < lst.Count)
						{
							server = (Zenith_manager_Android.Profile.NTRIPServer)lst[nIndex];
							newitem = doc.CreateElement("MyNTRIPServer");
							att = doc.CreateAttribute("Name");
							att.Value = server.Name;
							XmlAttribute newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("IP");
							att.Value = server.IP;
							newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Port");
							att.Value = server.Port;
							newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("User");
							att.Value = server.UserID;
							newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Password");
							att.Value = server.Password;
							newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("NetworkMode");
							att.Value = ((short)server.NetworkMode).ToString();
							newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Protocol");
							att.Value = server.Protocol.ToString();
							newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Speed");
							att.Value = server.Speed.ToString();
							newatt = newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Connection");
							att.Value = server.Connection.ToString();
							newitem.Attributes.Append(att);
							att = doc.CreateAttribute("Service");
							att.Value = server.ServiceProvider;
							newatt = newitem.Attributes.Append(att);
							item.AppendChild(newitem);
							nIndex++;
						}
					}
					doc.Save(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the first MyNTRIPServer element anywhere in the document whose Name equals
		/// sNTRIPServer exactly, or null if there is none. If an element has no Name attribute, att
		/// is null and the comparison throws; callers catch this.
		/// </summary>
		static XmlNode GetNTRIPServer(XmlDocument doc, string sNTRIPServer)
		{
			XmlNodeList nlServers = doc.GetElementsByTagName("MyNTRIPServer");
			XmlNode nl = null;
			XmlNode item = null;
			if (nlServers != null)
			{
				for (int i = 0; i < nlServers.Count; i++)
				{
					item = nlServers.Item(i);
					XmlNode att = item.Attributes.GetNamedItem("Name");
					if (att.Value == sNTRIPServer)
					{
						nl = item;
						break;
					}
				}
			}
			return nl;
		}

		/// <summary>
		/// Appends the mountpoints stored under the named server. The list is unchanged if the
		/// server is not found or the file is missing.
		/// </summary>
		public static void LoadMountpointsList(string sNTRIPServer, List<Zenith_manager_Android.Profile.Mountpoint> lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					XmlElement nl = (XmlElement)GetNTRIPServer(doc, sNTRIPServer);
					if (nl != null)
					{
						// This search runs under the server element only and matches MyMountpoint
						// elements at any depth below it, so each server's mountpoints are kept
						// separate.
						XmlNodeList nlMountpoint = nl.GetElementsByTagName("MyMountpoint");
						if (nlMountpoint != null)
						{
							switch (nlMountpoint.Count)
							{
								default :
									int nIndex = 0;
									while (nIndex < nlMountpoint.Count)
									{
										XmlNode item = nlMountpoint.Item(nIndex);
										Zenith_manager_Android.Profile.Mountpoint mp = new Mountpoint();
										// All five attributes are required; a missing one throws
										// and ends the load. A mountpoint with an empty Name is
										// skipped.
										mp.Name = item.Attributes.GetNamedItem("Name").Value;
										mp.DataFormat = item.Attributes.GetNamedItem("DataFormat").Value;
										mp.NavSystem = item.Attributes.GetNamedItem("NavSystem").Value;
										mp.Carrier = item.Attributes.GetNamedItem("Carrier").Value;
										mp.Solution = item.Attributes.GetNamedItem("Solution").Value;
										if(mp.Name.Length > 0)
											lst.Add(mp);
										nIndex++;
									}
									break;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Replaces the named server's mountpoints. Every Mountpoints element under it is emptied
		/// and the first receives the new MyMountpoint elements; if none exists, one is created.
		/// When the server is not found, the document is saved without changes.
		/// </summary>
		public static void SaveMountpointsList(string sNTRIPServer, List<Zenith_manager_Android.Profile.Mountpoint> lst)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					XmlElement nl = (XmlElement)GetNTRIPServer(doc, sNTRIPServer);
					if (nl != null)
					{
						XmlNodeList nlMount = nl.GetElementsByTagName("Mountpoints");
						XmlNode item;
						// Every Mountpoints element under the server is emptied, but only the
						// first is refilled. Because LoadMountpointsList searches every
						// MyMountpoint below the server, the mountpoints are not duplicated after
						// a save.
						if (nlMount != null && nlMount.Count > 0)
						{
							for (int i = 0; i < nlMount.Count; i++)
							{
								item = nlMount.Item(i);
								item.RemoveAll();
							}
							item = nlMount.Item(0);
						}
						else
						{
							// A server that never had mountpoints gets its Mountpoints element
							// created here, so the save loop always has a container to write into.
							item = doc.CreateElement("Mountpoints");
							nl.AppendChild(item);
						}

						if(item != null)
						{ 
							XmlElement newitem;
							XmlAttribute att;
							Zenith_manager_Android.Profile.Mountpoint mp;
							int nIndex = 0;
							while (nIndex < lst.Count)
							{
								mp = lst[nIndex];
								newitem = doc.CreateElement("MyMountpoint");
								att = doc.CreateAttribute("Name");
								att.Value = mp.Name;
								newitem.Attributes.Append(att);
								att = doc.CreateAttribute("DataFormat");
								att.Value = mp.DataFormat;
								XmlAttribute newatt = newitem.Attributes.Append(att);
								att = doc.CreateAttribute("NavSystem");
								att.Value = mp.NavSystem;
								newatt = newitem.Attributes.Append(att);
								att = doc.CreateAttribute("Carrier");
								att.Value = mp.Carrier;
								newitem.Attributes.Append(att);
								att = doc.CreateAttribute("Solution");
								att.Value = mp.Solution;
								newitem.Attributes.Append(att);
								XmlNode newelem = item.AppendChild(newitem);
								nIndex++;
							}
						}
					}
					doc.Save(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion

		#region NMEA output configuration
		/// <summary>
		/// Reads the single MyNMEAOutputPort element into a new TNMEAOutput. It returns true only
		/// when exactly one such element exists. On false, nmeaoutput still holds a new object with
		/// default values, never null.
		/// </summary>
		public static bool LoadNMEAOutput(out Zenith_manager_Android.Profile.TNMEAOutput nmeaoutput)
		{
			bool bRet = false;
			nmeaoutput = new Zenith_manager_Android.Profile.TNMEAOutput();
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					XmlNodeList nl = doc.GetElementsByTagName("MyNMEAOutputPort");
					if (nl != null)
					{
						// A count of zero or of more than one is treated as no stored
						// configuration. SaveNMEAOutput keeps this rule by emptying old NMEAOutput
						// elements before it writes a new one.
						if (nl.Count == 1)
						{
							XmlNode item = nl.Item(0);
							XmlNode att;
							att = item.Attributes.GetNamedItem("COMPort");
							// Each field changes only when its attribute is present. Port and the
							// sentence fields are narrowed to short, while BaudRate stays an int.
							if (att != null)
								nmeaoutput.Port = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("BaudRate");
							if (att != null)
								nmeaoutput.BaudRate = StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("GGA");
							if (att != null)
								nmeaoutput.GGA = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("GLL");
							if (att != null)
								nmeaoutput.GLL = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("GSA");
							if (att != null)
								nmeaoutput.GSA = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("GSV");
							if (att != null)
								nmeaoutput.GSV = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("GST");
							if (att != null)
								nmeaoutput.GST = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("RMC");
							if (att != null)
								nmeaoutput.RMC = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("ZDA");
							if (att != null)
								nmeaoutput.ZDA = (short)StringConverter.StringToInt(att.Value);
							att = item.Attributes.GetNamedItem("VTG");
							if (att != null)
								nmeaoutput.VTG = (short)StringConverter.StringToInt(att.Value);
							bRet = true;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return bRet;
		}
		
		/// <summary>
		/// Empties every existing NMEAOutput element and appends a new one holding a single
		/// MyNMEAOutputPort. The emptied elements stay in the file, so after each save there is
		/// exactly one MyNMEAOutputPort, which is what LoadNMEAOutput needs.
		/// </summary>
		public static void SaveNMEAOutput(Zenith_manager_Android.Profile.TNMEAOutput nmeaoutput)
		{
			string sPath = Path;
			if (File.Exists(System.IO.Path.Combine(sPath, PROFILES_FILENAME)))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
					XmlNode parent;
					XmlNodeList nl = doc.GetElementsByTagName("NMEAOutput");
					if (nl != null)
					{
						if (nl.Count > 0)
						{
							int nIndex = 0;
							while (nIndex < nl.Count)
							{
								parent = nl.Item(nIndex);
								// RemoveAll clears the old port entries but keeps the emptied
								// NMEAOutput element in its parent.
								parent.RemoveAll();
								nIndex++;
							}
						}
					}
					parent = doc.CreateElement("NMEAOutput");
					XmlNode item = doc.CreateElement("MyNMEAOutputPort");
					XmlAttribute att;
					att = doc.CreateAttribute("COMPort");
					att.Value = nmeaoutput.Port.ToString();
					item.Attributes.Append(att);
					att = doc.CreateAttribute("BaudRate");
					att.Value = nmeaoutput.BaudRate.ToString();
					XmlAttribute newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("GGA");
					att.Value = nmeaoutput.GGA.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("GLL");
					att.Value = nmeaoutput.GLL.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("GSA");
					att.Value = nmeaoutput.GSA.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("GSV");
					att.Value = nmeaoutput.GSV.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("GST");
					att.Value = nmeaoutput.GST.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("RMC");
					att.Value = nmeaoutput.RMC.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("ZDA");
					att.Value = nmeaoutput.ZDA.ToString();
					newatt = item.Attributes.Append(att);
					att = doc.CreateAttribute("VTG");
					att.Value = nmeaoutput.VTG.ToString();
					newatt = item.Attributes.Append(att);
					parent.AppendChild(item);
					// The new section is appended to doc.ChildNodes[1], which requires the
					// document's root element to be its second child node, after the XML
					// declaration. If that index does not exist, the exception skips the save.
					XmlNode newelem = doc.ChildNodes[1].AppendChild(parent);
					doc.Save(System.IO.Path.Combine(sPath, PROFILES_FILENAME));
				}
				catch (Exception)
				{
				}
			}
		}
        #endregion

        /// <summary>
        /// Convenience overload for callers that do not need to know whether the text is a number.
        /// It calls the four-argument version and ignores the flag it returns.
        /// </summary>
        public static string GetSBASValue(InstrumentProfileGPS profile, short SBASValue, GPSFixQuality quality)
        {
            bool bIsNumericValue = true;
            return GetSBASValue(profile, SBASValue, quality, out bIsNumericValue);
        }

        /// <summary>
        /// Returns the SBAS value as display text. For the two instrument IDs checked below, when
        /// RTK comes over GPRS and SBAS is enabled, a value of 0 becomes "FAIL" for an RTK float
        /// fix and "PASS" for any other fix quality, with bIsNumericValue set to false. In every
        /// other case the number is returned as text.
        /// </summary>
        public static string GetSBASValue(InstrumentProfileGPS profile, short SBASValue, GPSFixQuality quality, out bool bIsNumericValue)
        {
            bIsNumericValue = true;
            if (profile.IDInstrument == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH15 ||
                profile.IDInstrument == InstrumentsProfilesConsts.ID_GPS_ZALNOLIX_ZENITH25)
            {
                if (profile.RTKSettings.RTKDevice == RTKDevice.dvGPRS)
                {
                    if (profile.GPSSettings.UseSBAS)
                    {
                        // Example: SBASValue 0 with fqRTKFloat returns "FAIL" and a false flag.
                        // SBASValue 3 skips this branch and returns "3" with the flag left true.
                        if (SBASValue == 0)
                        {
                            bIsNumericValue = false;
                            if (quality == GPSFixQuality.fqRTKFloat)
                                return "FAIL";
                            else
                                return "PASS";
                        }
                    }
                }
            }
            return SBASValue.ToString();
        }
    }
}
