/*
 * Holds instrument settings (update rate, EDM and reflector modes, lights, atmospheric and
 * refraction values, search area and distance limits, loss handling, bubble and micro-movement
 * values) as a Java-serializable object. Both constructors call Reset to load defaults and clear
 * the change flag. ReadObjectDummy and WriteObjectDummy are exported as Java's readObject and
 * writeObject hooks, and they stream the fields as primitives in one fixed sequence that the two
 * methods must keep identical. Only the ReflectorType and EDMMode setters track changes; the
 * public fields can be assigned without affecting Modified.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.IO;
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
    public class TPSSettings : Java.Lang.Object, ISerializable
	{

        /// <summary>
        /// Default for SearchPrismGPSHardwareWalkStop, applied at the end of Reset.
        /// </summary>
        public const float DEFAULT_WALKSTOOPDISTANCE = 0.5f;
	
		/// <summary>
		/// Change flag shared by the ReflectorType and EDMMode setters and the Modified property;
		/// Reset clears it.
		/// </summary>
		private bool m_bModified;

        //Setting to save
        public Int16 UpdateFrequency;
        /// <summary>
        /// Private so that every write outside Reset and ReadObjectDummy goes through the
        /// ReflectorType setter and can raise m_bModified.
        /// </summary>
        private TPSReflectorType m_ReflectorType;
        public TPSPrismType PrismType;
        private TPSEDMMode m_EDMMode;
        public bool LaserPointer;
        public bool NavLight;
        public bool Reticle;

        //ATC
        public bool AtmosphericCorrection;
        public double Temperature;
        public double Pressure;
        public XDouble RefractionSfericity;

        //ATR
        public bool PassiveMode;
        public bool RemoteControl;
        public bool ATRState;
        public bool SearchArea;
        public float SearchAreaXMin;
        public float SearchAreaYMin;
        public float SearchAreaXMax;
        public float SearchAreaYMax;
        public bool SearchDistanceRange;
        public float SearchAreaDistMin;
        public float SearchAreaDistMax;
        public TPSActionOnLost ActionOnLost;
        public TPSTurnToPoint AutoPositionOnStakeout;
        public TPSVerticalAngle VerticalAngle;
        public Int16 Compensator;
        public Int16 LaserPlummetIntensity;
        public TPSATRVisibility ATRVisibility;
		public double BubbleMaxLevelError;
		public bool InvertVA;
        public bool CheckBubbleLevelContinuosly;
        public float MicroMovementsDistance;
        public float MicroMovementsShift;
        public float SearchPrismGPSHardwareWalkStop;
        public TPSATRSearchingMode ATRSearchingMode;

    	public TPSSettings() : base()
        {
            Reset();
        }

        public TPSSettings(IntPtr handle,JniHandleOwnership transfer): base(handle,transfer)
        {
            Reset();
        }


        /// <summary>
        /// Assigns the backing fields directly rather than through the properties, so loading
        /// defaults never marks the object modified, and m_bModified is then cleared explicitly.
        /// </summary>
        private void Reset()
        {
            UpdateFrequency = 500;

            m_EDMMode = TPSEDMMode.Standard;
            NavLight = false;
            Reticle = false;
            LaserPointer = false;
            m_ReflectorType = TPSReflectorType.Prism;
            PassiveMode = false;
            RemoteControl = false;
            ATRState = false;
            SearchArea = false;
            SearchAreaXMin = 0.0f;
            SearchAreaYMin = 0.0f;
            SearchAreaXMax = 0.0f;
            SearchAreaYMax = 0.0f;
            SearchDistanceRange = false;
            SearchAreaDistMin = 1.0F;
            SearchAreaDistMax = 200.0F;
            ActionOnLost = TPSActionOnLost.Aim360Scout;

            AutoPositionOnStakeout = TPSTurnToPoint.None;
            VerticalAngle = TPSVerticalAngle.HoldAfterDist;
            Compensator = -1;
            LaserPlummetIntensity = (Int16)1;
            ATRVisibility = TPSATRVisibility.Normal;
            InvertVA = false;
            AtmosphericCorrection = false;
            Temperature = 20.0;
            Pressure = 900;
            // IsValue and Value are set one at a time on the RefractionSfericity member; the two
            // serialization methods carry both, IsValue first.
            RefractionSfericity.IsValue = true;
            RefractionSfericity.Value = 0.13;
			BubbleMaxLevelError = 0.0010995574287564279;
			CheckBubbleLevelContinuosly = false; //disable bubble control.
            ATRSearchingMode = TPSATRSearchingMode.Standard;

            MicroMovementsDistance = 10;
            MicroMovementsShift = 0.01F;

          	m_bModified = false;

            SearchPrismGPSHardwareWalkStop = DEFAULT_WALKSTOOPDISTANCE;
        }

        /// <summary>
        /// Java serialization finds this method through the exported readObject name. After
        /// DefaultReadObject it reads each primitive in exactly the order WriteObjectDummy writes
        /// them, so adding, removing or moving a value in one method and not the other shifts every
        /// value after it.
        /// </summary>
        [Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {

                source.DefaultReadObject();

                UpdateFrequency = source.ReadShort();
                // Goes through the EDMMode setter, as the ReflectorType read below goes through
                // its own. If the stored value differs from the current one, the object comes back
                // with Modified set to true; for example, a current Standard and a different mode
                // in the stream gives true.
                EDMMode = (TPSEDMMode)source.ReadShort();
                NavLight = source.ReadBoolean();
                LaserPointer = source.ReadBoolean();
                ReflectorType = (TPSReflectorType)source.ReadShort();
                PassiveMode = source.ReadBoolean();
                RemoteControl = source.ReadBoolean();
                ATRState = source.ReadBoolean();
                SearchArea = source.ReadBoolean();
                SearchAreaXMin = source.ReadFloat();
                SearchAreaYMin = source.ReadFloat();
                SearchAreaXMax = source.ReadFloat();
                SearchAreaYMax = source.ReadFloat();
                SearchDistanceRange = source.ReadBoolean();
                SearchAreaDistMin = source.ReadFloat();
                SearchAreaDistMax = source.ReadFloat();
                // Enums travel as 16-bit shorts and are cast back without a range check, so an
                // enum's numeric values must fit in a short to round-trip.
                ActionOnLost = (TPSActionOnLost)source.ReadShort();
                AutoPositionOnStakeout = (TPSTurnToPoint)source.ReadShort();
                VerticalAngle = (TPSVerticalAngle)source.ReadShort();
                AtmosphericCorrection = source.ReadBoolean();
                Temperature = source.ReadDouble();
                Pressure = source.ReadDouble();
                RefractionSfericity.IsValue = source.ReadBoolean();
                RefractionSfericity.Value = source.ReadDouble();
                ATRVisibility = (TPSATRVisibility) source.ReadShort();
                Reticle = source.ReadBoolean();
                BubbleMaxLevelError = source.ReadDouble();
                CheckBubbleLevelContinuosly = source.ReadBoolean();
                ATRSearchingMode = (TPSATRSearchingMode) source.ReadShort();
                InvertVA = source.ReadBoolean();
                MicroMovementsDistance = source.ReadFloat();
                MicroMovementsShift = source.ReadFloat();



        }
        /// <summary>
        /// The write order here defines the stream layout. PrismType, Compensator,
        /// LaserPlummetIntensity and SearchPrismGPSHardwareWalkStop are not written, so the stream
        /// does not carry them.
        /// </summary>
        [Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException), typeof(Java.Lang.ClassNotFoundException) })]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {

                destination.DefaultWriteObject();

                destination.WriteShort(UpdateFrequency);
                destination.WriteShort((short)EDMMode);
                destination.WriteBoolean(NavLight);
                destination.WriteBoolean(LaserPointer);
                destination.WriteShort((short) ReflectorType);
                destination.WriteBoolean(PassiveMode);
                destination.WriteBoolean(RemoteControl);
                destination.WriteBoolean(ATRState);
                destination.WriteBoolean(SearchArea);
                destination.WriteFloat(SearchAreaXMin);
                destination.WriteFloat(SearchAreaYMin);
                destination.WriteFloat(SearchAreaXMax);
                destination.WriteFloat(SearchAreaYMax);
                destination.WriteBoolean(SearchDistanceRange);
                destination.WriteFloat(SearchAreaDistMin);
                destination.WriteFloat(SearchAreaDistMax);
                destination.WriteShort((short) ActionOnLost);
                destination.WriteShort((short) AutoPositionOnStakeout);
                destination.WriteShort((short) VerticalAngle);
                destination.WriteBoolean(AtmosphericCorrection);
                destination.WriteDouble(Temperature);
                destination.WriteDouble(Pressure);
                destination.WriteBoolean(RefractionSfericity.IsValue);
                destination.WriteDouble(RefractionSfericity.Value);
                destination.WriteShort((short) ATRVisibility);
                destination.WriteBoolean(Reticle);
                destination.WriteDouble(BubbleMaxLevelError);
                destination.WriteBoolean(CheckBubbleLevelContinuosly);
                destination.WriteShort((short) ATRSearchingMode);
                destination.WriteBoolean(InvertVA);
                destination.WriteFloat((float) MicroMovementsDistance);
                destination.WriteFloat((float) MicroMovementsShift);

         }

        /// <summary>
        /// Apart from Reset, setting this to false is the only way to clear the flag once a tracked
        /// setter has raised it.
        /// </summary>
        public bool Modified
        {
             get { return m_bModified; }
             set {  m_bModified = value;}
        }

        public TPSReflectorType ReflectorType
        {
         	get { return m_ReflectorType; }
         	set { 
				// The comparison runs only while the flag is false, so once it is true it stays
				// true. Changing Prism to another type and then back to Prism still leaves
				// Modified true. Assigning the current value leaves the flag unchanged.
				if (!m_bModified) m_bModified=(m_ReflectorType!=value);
				m_ReflectorType=value;
				}
        }

        public TPSEDMMode EDMMode
		{
           get{ return m_EDMMode; }
		   set{ 
					if (!m_bModified) m_bModified=(m_EDMMode!=value);
						m_EDMMode=value;
		   	   }
		}

        /// <summary>
        /// Computed from ActionOnLost on each read with no field of its own; with the Reset default
        /// Aim360Scout it returns false.
        /// </summary>
        public bool UseGpsAfterLost
        {
            get
            {
                return (ActionOnLost==TPSActionOnLost.UseGPSPosition);
            }
        }

        

	}
}
