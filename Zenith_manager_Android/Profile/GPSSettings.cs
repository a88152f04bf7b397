/*
 * Holds the GNSS receiver settings: update frequency, cut-off angle, DOP threshold, use of
 * GLONASS, BeiDou, Galileo and SBAS, post-processing logging options, a stored position and the
 * L2C signal switch. InitGPS sets the defaults from both constructors. WriteObject and ReadObject
 * carry every field except SettedCoords over Java serialization in one fixed order, and ReadObject
 * rebuilds SettedCoords from the position.
 */
using System;
using MIRITIA.Reflection;

namespace Zenith_manager_Android.Profile
{
  public class GPSSettings : Java.Lang.Object, Java.IO.ISerializable
  {
    public GPSSettings() : base()
    {
      InitGPS();
    }


    public GPSSettings(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
      InitGPS();
    }



    //Métodos sobreescritos para permitir serialización de los datos de la clase
    //--------------------------------------------------------------------------
    [Java.Interop.Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
    private void ReadObject(Java.IO.ObjectInputStream stream)
    {
      stream.DefaultReadObject();

      // Values are read in exactly the order WriteObject writes them. The enums travel as shorts,
      // so their underlying values must fit in a short to survive the round trip.
      UpdateFrequency = stream.ReadShort();
      CutOffAngle = stream.ReadShort();
      DOPThresold = stream.ReadShort();
      UseGlonass = stream.ReadBoolean();
      UseBeiDou = stream.ReadBoolean();
      UseGalileo = stream.ReadBoolean();
      UseSBAS = stream.ReadBoolean();
      LogDataPP = stream.ReadBoolean();
      LoggingRate = stream.ReadShort();
      PPFileType = (TPPFileType) stream.ReadShort();
      Latitude = stream.ReadDouble();
      Longitude = stream.ReadDouble();
      // SettedCoords is not in the stream and is derived here as true whenever either coordinate
      // is non-zero; 40.4/0 gives true and 0/0 gives false, so a stored position of exactly 0,0
      // reads back as not set.
      this.SettedCoords = (Latitude != 0.0 || Longitude != 0.0);
      // PPMemoryType follows the coordinates in the stream rather than its place among the fields,
      // and WriteObject uses the same position.
      PPMemoryType = (PPMemoryType) stream.ReadShort();
      UseGPSL2CSignal = stream.ReadBoolean();
    }
    //--------------------------------------------------------------------------
    [Java.Interop.Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
    private void WriteObject(Java.IO.ObjectOutputStream stream)
    {
      stream.DefaultWriteObject();

      stream.WriteShort((short) UpdateFrequency);
      stream.WriteShort((short) CutOffAngle);
      stream.WriteShort((short) DOPThresold);
      stream.WriteBoolean(UseGlonass);
      stream.WriteBoolean(UseBeiDou);
      stream.WriteBoolean(UseGalileo);
      stream.WriteBoolean(UseSBAS);
      stream.WriteBoolean(LogDataPP);
      stream.WriteShort((short) LoggingRate);
      stream.WriteShort((short) PPFileType);
      stream.WriteDouble(Latitude);
      stream.WriteDouble(Longitude);
      // This must stay after the coordinates to match the read order in ReadObject.
      stream.WriteShort((short) this.PPMemoryType);
      stream.WriteBoolean(UseGPSL2CSignal);
    }



    //Variables
    //---------
    public short UpdateFrequency;
    public short CutOffAngle;
    public short DOPThresold;
    public bool UseGlonass;
    public bool UseBeiDou;
    public bool UseGalileo;
    public bool UseSBAS;
    public bool LogDataPP;
    public short LoggingRate;
    public TPPFileType PPFileType;
    public PPMemoryType PPMemoryType; 
    public double Latitude;
    public double Longitude;
    public bool SettedCoords;
    public bool UseGPSL2CSignal;




    //MÉTODOS PRIVADOS
    //----------------

    //PROCEDIMIENTOS PRIVADOS
    //-----------------------
    private void InitGPS()
    {
      UpdateFrequency = 200;
      CutOffAngle = 15;
      DOPThresold = 5;
      UseGlonass = true;
      UseBeiDou = false;
      UseGalileo = false;
      UseSBAS = false;

      LogDataPP = false;
      LoggingRate = 1;
      PPFileType = TPPFileType.Default;

      Latitude = 0;
      Longitude = 0;
      // SettedCoords stays false until ReadObject finds a non-zero coordinate or a caller sets it.
      SettedCoords = false;
      UseGPSL2CSignal = true;

      PPMemoryType = PPMemoryType.Internal;

    }
  }
}
