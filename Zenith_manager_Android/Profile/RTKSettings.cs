/*
 * Holds the RTK correction setup: the correction device, the GSM provider and NTRIP server, the
 * mountpoint and message type, radio settings with a per-channel frequency list, GPRS and network
 * options, and flags for RTCM 3.1, RTCM1025, PPP and the FCC call sign. Both constructors set the
 * same defaults, and Clone copies every field into a new instance. WriteObject and ReadObject move
 * the fields over Java serialization in one order that differs from the declaration order. The
 * frequency list is a single string split on '|', which SetChannelFrequency and
 * GetChannelFrequency edit and read by channel index.
 */
using System;
using MIRITIA.Reflection;



namespace Zenith_manager_Android.Profile
{
	public class RTKSettings : Java.Lang.Object, Java.IO.ISerializable
	{
		public RTKSettings()
		{
			RTKDevice = RTKDevice.rtkNone;

			// Every new instance gets its own GSMProvider and NTRIPServer here.
			Provider = new GSMProvider();
			NTRIPServer = new NTRIPServer();

			CurrentMountpoint = string.Empty;
			MessageType = RTKMessageType.RTCM3;

			RadioChannel = 1;
			RadioMode = 0;
			RadioSpacing = 0;
			RadioPower = 1;
			RadioFEC = false;
			RadioFrequenceList = string.Empty;

			BaseID = string.Empty;

			GPRSPort = 0;
			GPRSDevice = RTKDeviceModel.Unknown;

			NetworkType = RTKNetworkType.Nearest;
			UseBaseID = false;
			RadioExtBaudRate = 38400;
            RTCM31 = false;
			RTCM31ProcessMode = RTCM31ProcessMode.None;
			RTCM1025 = true;

			SendGPUID = false;
			GPUIDJobID = string.Empty;
			GPUIDUserID = string.Empty;
			UseRTKExtraSafe = false;
			PPP = false;
			FCCUse = false;
			FCCCallSignInterval = 0;
			FCCCallSignID = string.Empty;
		}



		/// <summary>
		/// This constructor sets the same defaults as the parameterless one, in a slightly
		/// different order, so the two lists have to be kept in step.
		/// </summary>
		public RTKSettings(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			RTKDevice = RTKDevice.rtkNone;

			Provider = new GSMProvider();
			NTRIPServer = new NTRIPServer();

			CurrentMountpoint = string.Empty;
			MessageType = RTKMessageType.RTCM3;

			RadioChannel = 1;
			RadioMode = 0;
			RadioSpacing = 0;
			RadioPower = 1;
			RadioFEC = false;
			RadioFrequenceList = string.Empty;

			BaseID = string.Empty;

			GPRSPort = 0;
			GPRSDevice = RTKDeviceModel.Unknown;

			NetworkType = RTKNetworkType.Nearest;
			UseBaseID = false;
			RadioExtBaudRate = 38400;
			RTCM31 = false;
			RTCM31ProcessMode = RTCM31ProcessMode.None;

			SendGPUID = false;
			GPUIDJobID = string.Empty;
			GPUIDUserID = string.Empty;
			UseRTKExtraSafe = false;
			RTCM1025 = true;
			PPP = false;
			FCCUse = false;
			FCCCallSignInterval = 0;
			FCCCallSignID = string.Empty;
		}




		public RTKSettings Clone()
		{
			// The new object gets a fresh provider and server from its constructor, and the lines
			// below then replace them.
			RTKSettings result = new RTKSettings();

			result.RTKDevice = RTKDevice;
			// Provider and NTRIPServer are copied by reference, so the clone and the original
			// share these objects, and a change made through one is seen through the other.
			result.Provider = Provider;
			result.NTRIPServer = NTRIPServer;
			result.CurrentMountpoint = CurrentMountpoint;
			result.MessageType = MessageType;
			result.RadioChannel = RadioChannel;
			result.RadioMode = RadioMode;
			result.RadioSpacing = RadioSpacing;
			result.RadioFrequenceList = RadioFrequenceList;
			result.RadioPower = RadioPower;
			result.RadioFEC = RadioFEC;
			result.BaseID = BaseID;
			result.GPRSPort = GPRSPort;
			result.GPRSDevice = GPRSDevice;
			result.NetworkType = NetworkType;
			result.UseBaseID = UseBaseID;
			result.RadioExtBaudRate = RadioExtBaudRate;
			result.RTCM31 = RTCM31;
			result.RTCM31ProcessMode = RTCM31ProcessMode;
			result.RTCM1025 = RTCM1025;
			result.SendGPUID = SendGPUID;
			result.GPUIDJobID = GPUIDJobID;
			result.GPUIDUserID = GPUIDUserID;
			result.UseRTKExtraSafe = UseRTKExtraSafe;
			result.PPP = PPP;

			result.FCCUse = FCCUse;
			result.FCCCallSignInterval = FCCCallSignInterval;
			result.FCCCallSignID = FCCCallSignID;

			return result;
		}


		//Métodos sobreescritos para permitir serialización de los datos de la clase
		//--------------------------------------------------------------------------
		[Java.Interop.Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
		private void ReadObject(Java.IO.ObjectInputStream stream)
		{
			stream.DefaultReadObject();

			// Fields are read in exactly the order WriteObject writes them. RTCM1025 and RadioFEC
			// come after UseRTKExtraSafe, far from where they are declared, so both methods have
			// to keep that order.
			RTKDevice = (RTKDevice)stream.ReadShort();
			// The provider and the server are nested serialized objects, so these casts throw if
			// the stream holds another type.
			Provider = (GSMProvider)stream.ReadObject();
			NTRIPServer = (NTRIPServer)stream.ReadObject();
			CurrentMountpoint = stream.ReadUTF();
			MessageType = (RTKMessageType)stream.ReadShort();
			RadioChannel = stream.ReadShort();
			RadioMode = stream.ReadShort();
			RadioSpacing = stream.ReadShort();
			RadioPower = stream.ReadShort();
			RadioFrequenceList = stream.ReadUTF();
			BaseID = stream.ReadUTF();
			GPRSPort = stream.ReadShort();
			GPRSDevice = (RTKDeviceModel)stream.ReadShort();
			NetworkType = (RTKNetworkType)stream.ReadShort();
			UseBaseID = stream.ReadBoolean();
			RadioExtBaudRate = stream.ReadInt();
			RTCM31 = stream.ReadBoolean();
			RTCM31ProcessMode = (RTCM31ProcessMode)stream.ReadShort();
			SendGPUID = stream.ReadBoolean();
			GPUIDJobID = stream.ReadUTF();
			GPUIDUserID = stream.ReadUTF();
			UseRTKExtraSafe = stream.ReadBoolean();
			RTCM1025 = stream.ReadBoolean();
			RadioFEC = stream.ReadBoolean();
			PPP = stream.ReadBoolean();
			FCCUse = stream.ReadBoolean();
			FCCCallSignInterval = stream.ReadShort();
			FCCCallSignID = stream.ReadUTF();
		}
		//--------------------------------------------------------------------------
		[Java.Interop.Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
		private void WriteObject(Java.IO.ObjectOutputStream stream)
		{
			// The stream holds no field names, so any new value must go in the same position in
			// both methods, or every later read is shifted.
			stream.DefaultWriteObject();

			stream.WriteShort((short)RTKDevice);
			stream.WriteObject(Provider);
			stream.WriteObject(NTRIPServer);
			stream.WriteUTF(CurrentMountpoint);
			stream.WriteShort((short)MessageType);
			stream.WriteShort(RadioChannel);
			stream.WriteShort(RadioMode);
			stream.WriteShort(RadioSpacing);
			stream.WriteShort(RadioPower);
			stream.WriteUTF(RadioFrequenceList);
			stream.WriteUTF(BaseID);
			stream.WriteShort(GPRSPort);
			stream.WriteShort((short)GPRSDevice);
			stream.WriteShort((short)NetworkType);
			stream.WriteBoolean(UseBaseID);
			stream.WriteInt(RadioExtBaudRate);
			stream.WriteBoolean(RTCM31);
			stream.WriteShort((short)RTCM31ProcessMode);
			stream.WriteBoolean(SendGPUID);
			stream.WriteUTF(GPUIDJobID);
			stream.WriteUTF(GPUIDUserID);
			stream.WriteBoolean(UseRTKExtraSafe);
			stream.WriteBoolean(RTCM1025);
			stream.WriteBoolean(RadioFEC);
			stream.WriteBoolean(PPP);
			stream.WriteBoolean(FCCUse);
			stream.WriteShort(FCCCallSignInterval);
			stream.WriteUTF(FCCCallSignID);
		}




		public bool IsRadio()
		{ if (RTKDevice == RTKDevice.rtkRadioExternal || RTKDevice == RTKDevice.rtkRadioInternal) return true; return false; }

		//-------------------------------------------------------------------------------
		public bool SetChannelFrequency(short channel, double frequency)
		{
			// The channel is used directly as an index into the '|'-separated list. Index 0 is
			// never written, so the first entry is always kept as it is.
			string[] frequencies = RadioFrequenceList.Split('|');

			// An out-of-range channel leaves the list unchanged and returns false. For example,
			// "a|433.1|434.2" has 3 entries, so channels 1 and 2 work and channel 3 fails, and an
			// empty list splits into one entry, so every channel fails.
			if (channel > 0 && channel < frequencies.Length)
			{
				// ToString uses the current culture, so the decimal separator can be a comma;
				// GetChannelFrequency also parses with the current culture.
				frequencies[channel] = frequency.ToString();

				string freqs = "";
				// The entries are joined again with FormPrincipal.STR_DOWN_LINE between them. For
				// example, setting channel 2 to 435 in "a|433.1|434.2" turns entry 2 into "435"
				// before the join.
				for (int i = 0; i < frequencies.Length; i++)
				{
					if (i == 0)
						freqs = frequencies[i];
					else
						freqs = freqs + FormPrincipal.STR_DOWN_LINE + frequencies[i];
				}

				RadioFrequenceList = freqs;

				return true;
			}

			return false;
		}
		//-------------------------------------------------------------------------------
		public bool GetChannelFrequency(short channel, out double frequency)
		{
			// frequency is 0 whenever the method returns false.
			frequency = 0.00;

			string[] frequencies = RadioFrequenceList.Split('|');

			if (channel > 0)
			{
				if (channel < frequencies.Length)
				{
					frequency = Convert.ToDouble(frequencies[channel]);

					return true;
				}
			}

			return false;
		}



	}
}
