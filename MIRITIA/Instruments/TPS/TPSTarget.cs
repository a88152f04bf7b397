/*
 * Describes a target by prism type, two prism constants and a height, and records whether any of
 * them changed since Reset or since Modified was last cleared. Each property setter raises the
 * change flag when the new value differs from the stored one. The exported Java readObject and
 * writeObject hooks stream the four values as one short and three floats, in the same order both
 * ways.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.IO;

namespace MIRITIA.Instruments.TPS
{
	public class TPSTarget : Java.Lang.Object, ISerializable
	{
		private bool m_bModified;
		private TPSPrismType m_PrismType;
		private float m_dPrismConstant;
		private float m_dPrismAbsoluteConstant;
		private float m_dHeight;


		public TPSTarget():base()
		{
		  Reset();	
		}

        public TPSTarget(IntPtr handle,JniHandleOwnership transfer): base(handle,transfer)
        {
            Reset();
        }


        private void Reset()
        {
            m_PrismType = TPSPrismType.None;
            m_dPrismConstant = 0.0F;
            m_dPrismAbsoluteConstant = 0.0F;
            m_dHeight = 0.0F;
			
			m_bModified=false;
        }

        /// <summary>
        /// Assigns the backing fields directly, so reading a stream leaves m_bModified as it was,
        /// unlike going through the property setters.
        /// </summary>
        [Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {
                source.DefaultReadObject();
                m_PrismType = (TPSPrismType)source.ReadShort();
                m_dPrismConstant = source.ReadFloat();
                m_dPrismAbsoluteConstant = source.ReadFloat();
                m_dHeight = source.ReadFloat();
       }
        [Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {

                destination.DefaultWriteObject();
                // The getters return the backing fields unchanged, so this sequence lines up with
                // the four reads above.
                destination.WriteShort((short)PrismType);
                destination.WriteFloat(PrismConstant);
                destination.WriteFloat(PrismAbsoluteConstant);
                destination.WriteFloat(Height);
        }
        public bool Modified
        {
            get { return m_bModified; }
            set { m_bModified = value; }
        }
		
       public float PrismConstant
       {
        get { return m_dPrismConstant; }
        set {
             // Uses float inequality. Assigning 0.0F over the reset value leaves the flag false,
             // while NaN never equals itself, so assigning NaN marks the object modified every
             // time.
             if (!m_bModified) m_bModified=(m_dPrismConstant!=value);
             m_dPrismConstant=value;
             }
       }
		
        public float PrismAbsoluteConstant
        {
         get { return m_dPrismAbsoluteConstant; }
             set {
               if (!m_bModified) m_bModified=(m_dPrismAbsoluteConstant!=value);
              m_dPrismAbsoluteConstant=value;
             }
        }


        public float Height
        {
         get { return m_dHeight; }
        set {
                if (!m_bModified) m_bModified=(m_dHeight!=value);
                m_dHeight=value;
            }
        }

        public TPSPrismType PrismType
        {
         get { return m_PrismType; }
            set {
              // The same sticky rule as the other setters: the flag is only ever raised here,
              // never cleared.
              if (!m_bModified) m_bModified=(m_PrismType!=value);
              m_PrismType=value;
            }
        }


	}
	
}
