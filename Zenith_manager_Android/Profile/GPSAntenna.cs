/*
 * Holds one GNSS antenna's model, L1 and L2 offsets, height and pole type, and uses Modified to
 * track whether the height or the pole type was changed. The Height and PoleType setters raise
 * that flag, while Model and the offsets are plain fields that never touch it. Java serialization
 * goes through WriteObject and ReadObject, which write and read the values in one fixed order with
 * the pole type last.
 */
using System;
using Java.Lang;



namespace Zenith_manager_Android.Profile
{
  public class GPSAntenna : Java.Lang.Object, Java.IO.ISerializable
  {
    public GPSAntenna() : base()
    {
      // Both constructors call InitAntena, so an object created from a Java handle starts with the
      // same defaults as one created with new.
      InitAntena();
    }


    public GPSAntenna(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
      InitAntena();
    }



    private void InitAntena()
    {
      Model = "";
      OffsetL1 = 0;
      OffsetL2 = 0;
      FHeight = 2;
      FPoleType = TPoleType.Default;
      FModified = false;
    }

    public GPSAntenna Clone()
    {
      // Fields are copied straight into their backing storage, bypassing the setters, so the clone
      // keeps the source's Modified flag exactly; the defaults set by InitAntena in the
      // constructor are then overwritten.
      return new GPSAntenna { Model = Model, OffsetL1 = OffsetL1, OffsetL2 = OffsetL2, FHeight = FHeight, FPoleType = FPoleType, FModified = FModified };
    }



    //Métodos sobreescritos para permitir serialización de los datos de la clase
    //--------------------------------------------------------------------------
    [Java.Interop.Export("readObject", Throws = new System.Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
    private void ReadObject(Java.IO.ObjectInputStream stream)
    {
      stream.DefaultReadObject();

      Model = stream.ReadUTF();
      OffsetL1 = stream.ReadDouble();
      OffsetL2 = stream.ReadDouble();
      // Height and PoleType are assigned through their setters, so a read value that differs from
      // the one already held sets Modified to true.
      Height = stream.ReadDouble();
      try
      {
        PoleType = (TPoleType)stream.ReadInt();
      }
      catch (Java.IO.EOFException)
      {
        // Data written without the pole type keeps the default from InitAntena.
      }
    }
    //--------------------------------------------------------------------------
    [Java.Interop.Export("writeObject", Throws = new System.Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
    private void WriteObject(Java.IO.ObjectOutputStream stream)
    {
      stream.DefaultWriteObject();

      // The order and types here must match ReadObject one to one, since the stream holds no names
      // for these values and a mismatch shifts every later read.
      stream.WriteUTF(Model);
      stream.WriteDouble(OffsetL1);
      stream.WriteDouble(OffsetL2);
      stream.WriteDouble(Height);
      stream.WriteInt((int)PoleType);
    }




    //PROPIEDADES
    //-----------
    public double Height
    {
      set
      {
        // The flag only moves from false to true here; starting at 2, setting 2 leaves it false,
        // setting 1.5 raises it, and setting 2 again keeps it true until Modified is cleared.
        if (!FModified) FModified = Height != value;

        FHeight = value;
      }
      get
      {
        return FHeight;
      }
    }
    //-----------
    public TPoleType PoleType
    {
      set
      {
        if (!FModified) FModified = FPoleType != value;

        FPoleType = value;
      }
      get
      {
        return FPoleType;
      }
    }
    //------------
    public bool Modified
    {
      set
      {
        FModified = value;
      }
      get
      {
        return FModified;
      }
    }




    //VARIABLES
    //---------
    public string Model;
    public double OffsetL1;
    public double OffsetL2;

    private bool FModified;
    private double FHeight;
    private TPoleType FPoleType;
  }
}
