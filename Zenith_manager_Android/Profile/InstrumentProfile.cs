/*
 * Describes one instrument: its kind, a name, an ID, whether it was the last one connected, its
 * communication settings, and an in-memory TProcUpdateProfile callback. Both constructors set the
 * same defaults, including a new CommSettings for every profile. Java serialization writes the
 * scalar values first and then the CommSettings object, and leaves the callback out.
 * InstrumentTypeAsString turns the kind into a text from ResourceStrings, and GetPoleOffseByType
 * maps a pole type to a fixed offset.
 */
using System;
using Java.Lang;
using MIRITIA.Communication;
using App.Gps.Settings;



namespace Zenith_manager_Android.Profile
{
	public class InstrumentProfile : Java.Lang.Object, Java.IO.ISerializable
	{
		//--------------------------------------------------------------------------
		public InstrumentProfile()
			: base()
		{
			InstrumentType = InstrumentType.itGPSRover;
			Current = false;
			IDInstrument = 0;
			Name = string.Empty;

			// Each profile builds its own CommSettings, so two profiles never share one settings
			// object unless a caller assigns the same one.
			ComSettings = new CommSettings(default(PortType), "TD-GN10", string.Empty, string.Empty, string.Empty, 9600, 0, 8, 1, string.Empty);

			FProcUpdateProfile = null;
		}


		public InstrumentProfile(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			InstrumentType = InstrumentType.itGPSRover;
			Current = false;
			IDInstrument = 0;
			Name = string.Empty;

			// These defaults repeat those of the parameterless constructor, so a change to one set
			// has to be made in both.
			ComSettings = new CommSettings(default(PortType), "TD-GN10", string.Empty, string.Empty, string.Empty, 9600, 0, 8, 1, string.Empty);

			FProcUpdateProfile = null;
		}



		//--------------------------------------------------------------------------
		public string InstrumentTypeAsString()
		{
			// Only the four listed kinds have a text, and any other InstrumentType value yields an
			// empty string.
			if (InstrumentType == InstrumentType.itGPSRover)
				return ResourceStrings.ReadPrefixedString(13);

			if (InstrumentType == InstrumentType.itGPSBase)
				return ResourceStrings.ReadPrefixedString(24);

			if (InstrumentType == InstrumentType.itTotalStation)
				return ResourceStrings.ReadPrefixedString(33);

			if (InstrumentType == InstrumentType.itLaserDisto)
				return ResourceStrings.ReadPrefixedString(40);

			return string.Empty;
		}



		//MethodOverrides y Métodos sobreescritos (Permite la serialización de la clase, sin que falle a nivel de Android Mono)
		//**************************************************************************************************************************
		[Java.Interop.Export("readObject", Throws = new System.Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
		private void ReadObject(Java.IO.ObjectInputStream stream)
		{
			stream.DefaultReadObject();

			Name = stream.ReadUTF();
			Current = stream.ReadBoolean();
			IDInstrument = stream.ReadInt();
			InstrumentType = (InstrumentType)stream.ReadShort();
			// ComSettings is read back as a nested serialized object, so the cast throws
			// InvalidCastException if the stream holds anything other than a CommSettings.
			ComSettings = (CommSettings)stream.ReadObject();
		}
		//--------------------------------------------------------------------------
		[Java.Interop.Export("writeObject", Throws = new System.Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
		private void WriteObject(Java.IO.ObjectOutputStream stream)
		{
			// The callback is not written to the stream, so a deserialized profile keeps
			// ProcUpdateProfile as its constructor left it, which is null.
			stream.DefaultWriteObject();

			stream.WriteUTF(Name);
			stream.WriteBoolean(Current);
			stream.WriteInt(IDInstrument);
			stream.WriteShort((short)InstrumentType);
			stream.WriteObject(ComSettings);
		}



		//PROCEDIMIENTOS PUBLICOS
		//-----------------------
		public static double GetPoleOffseByType(TPoleType pPoleType)
		{
			// Default and any pole type without its own case both return 0, so a new pole type
			// gives no offset until a case is added for it.
			switch(pPoleType)
			{
				case TPoleType.Default:
					return 0;

				case TPoleType.Prims360_GRZ122:
					return OFFSET_SMARTPOLE_PRISM360_GRZ122;

				case TPoleType.Prims360_MPR122:
					return OFFSET_SMARTPOLE_PRISM360_MPR122;

				default:
					return 0;
			}
		}



		public InstrumentType InstrumentType;
		/// <summary>
		/// This property reads and writes the same InstrumentType field, so both names always hold
		/// the same value.
		/// </summary>
		public InstrumentType IntrumentType { get { return InstrumentType; } set { InstrumentType = value; } }
		public bool Current; //Indica si este Instrumento Fue el último en ser conectado por el sistema
		public CommSettings ComSettings;
		public int IDInstrument;
		public string Name;
		/// <summary>
		/// The f suffix makes these float literals that are widened to double, so the stored values
		/// are close to, but not exactly, 0.059 and 0.038, and an exact comparison with the double
		/// 0.059 will not match.
		/// </summary>
		public const double OFFSET_SMARTPOLE_PRISM360_GRZ122 = 0.059f; //(Ver en Manual - en Ingles)
		public const double OFFSET_SMARTPOLE_PRISM360_MPR122 = 0.038f; //(Ver en Manual - en Ingles)

		private TProcUpdateProfile FProcUpdateProfile;



		//PROPIEDADES
		//-----------
		public TProcUpdateProfile ProcUpdateProfile { get { return FProcUpdateProfile; } set { FProcUpdateProfile = value; } }
	}
}
