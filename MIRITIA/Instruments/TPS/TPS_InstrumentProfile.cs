/*
 * Keeps a total station profile: the instrument settings plus three targets (IR, RL, tape), each
 * with a prism type, a constant, a height and a Modified flag. Constructors fill defaults through
 * Reset, and Clone builds a new profile from the current fields. UpdateProfile calls the
 * ProcUpdateProfile callback only when some part reports a change, and ResetModified clears those
 * flags. TargetHeight routes heights to the target that matches the active reflector type, while
 * SetSmartPoleH always writes the IR target. TPoleSettings holds default values for a pole
 * carrying several reflectors.
 */
using System;
using MIRITIA.Core;
using Android.Runtime;
using Java.IO;
using Zenith_manager_Android.Profile;

namespace MIRITIA.Instruments.TPS
{
    public class InstrumentProfileTPS : InstrumentProfile
    {
        public TPSSettings TPSSettings;
        public TPSTarget TargetIR, TargetRL, TargetTape;

        public TProcUpdateProfile m_ProcUpdateProfil;

        public InstrumentProfileTPS()
            : base()
        {
            Reset();
        }

        /// <summary>
        /// The JNI constructor also runs Reset, so the settings and targets exist before readObject
        /// replaces them.
        /// </summary>
        public InstrumentProfileTPS(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

            Reset();

        }

        /// <summary>
        /// Only the IR target starts with a round prism and a 1.8 height; the RL and tape targets
        /// start with no prism and zero height.
        /// </summary>
        private void Reset()
        {
            IntrumentType = InstrumentType.itTotalStation;
            TPSSettings = new TPSSettings();
            TargetIR = new TPSTarget();
            TargetIR.PrismType = TPSPrismType.RoundPrism;
            TargetIR.PrismConstant = 0.0f;
            TargetIR.Height = 1.8f;
            TargetRL = new TPSTarget();
            TargetRL.PrismType = TPSPrismType.None;
            TargetRL.PrismConstant = 0.0f;
            TargetRL.Height = 0.0f;
            TargetTape = new TPSTarget();
            TargetTape.PrismType = TPSPrismType.None;
            TargetTape.PrismConstant = 0.0f;
            TargetTape.Height = 0.0f;
        }


        /// <summary>
        /// Header fields are copied and ComSettings goes through its own Clone; the settings and
        /// target fields are assigned as they stand.
        /// </summary>
        public InstrumentProfileTPS Clone()
        {
            return new InstrumentProfileTPS
            {
                ComSettings = ComSettings.Clone(),
                Current = Current,
                IDInstrument = IDInstrument,
                IntrumentType = IntrumentType,
                Name = Name,
                TPSSettings = TPSSettings,
                TargetIR = TargetIR,
                TargetRL = TargetRL,
                TargetTape = TargetTape
            };
        }

        #region Java Serializable
        /// <summary>
        /// Reads the four objects in the order writeObject wrote them: settings, then the IR, RL
        /// and tape targets. A settings/target mismatch fails at the cast, while swapping two
        /// targets would silently swap their data.
        /// </summary>
        [Java.Interop.Export("readObject", Throws = new Type[] { typeof(Java.IO.IOException),
            typeof(Java.Lang.ClassNotFoundException) })]
        private void ReadObjectDummy(Java.IO.ObjectInputStream source)
        {
            TPSSettings = (TPSSettings)source.ReadObject();
            TargetIR = (TPSTarget)source.ReadObject();
            TargetRL = (TPSTarget)source.ReadObject();
            TargetTape = (TPSTarget)source.ReadObject();
        }

        [Java.Interop.Export("writeObject", Throws = new Type[] { typeof(Java.IO.IOException),
            typeof(Java.Lang.ClassNotFoundException)})]
        private void WriteObjectDummy(Java.IO.ObjectOutputStream destination)
        {
            destination.WriteObject(TPSSettings);
            destination.WriteObject(TargetIR);
            destination.WriteObject(TargetRL);
            destination.WriteObject(TargetTape);
        }
        #endregion

        /// <summary>
        /// Builds one line of status text ending in Common.CR; e.g. brand "A" and model "B" give
        /// "Connesso: TPSModello A - B" followed by Common.CR.
        /// </summary>
        public string ConnectionData(string sBrand, string sModel)
        {
            string tReturn = "";
            tReturn = "Connesso: TPS";

            tReturn = tReturn + "Modello " + sBrand + " - " + sModel + Common.CR;

            return tReturn;
        }


        /// <summary>
        /// Clears all four change flags, so the next UpdateProfile calls nothing until some part is
        /// marked modified again.
        /// </summary>
        public void ResetModified()
        {
            TPSSettings.Modified = false;
            TargetIR.Modified = false;
            TargetRL.Modified = false;
            TargetTape.Modified = false;
        }

        /// <summary>
        /// Fires only when at least one of the four parts is marked modified and a handler is set.
        /// The flags are left set, so clearing them is left to ResetModified.
        /// </summary>
        public void UpdateProfile()
        {
            if (TPSSettings.Modified == true || TargetIR.Modified == true || TargetRL.Modified == true || TargetTape.Modified == true)
            {
                if (ProcUpdateProfile != null)
                    ProcUpdateProfile(this);
            }
        }


        // Change IR pole height using measure delta from poles 0,0
        public void SetSmartPoleH(double dH, TPoleType poleType)
        {
            // Example: dH 2.0 with a pole offset of 0.2 stores 1.8 as the IR height; the double
            // result is narrowed to float.
            TargetIR.Height = (float)(dH - InstrumentProfile.GetPoleOffseByType(poleType));
        }

        // return the target height of active target RIfraz
        public float TargetHeight
        {
            get
            {
                // Prism and long-range reflector read the IR target; any other reflector type
                // reads RL, so the tape target is never returned here.
                if (TPSSettings.ReflectorType == TPSReflectorType.Prism || TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
                    return TargetIR.Height;
                else
                    return TargetRL.Height;
            }
            set
            {
                // Uses the same rule as the getter, so a set followed by a get, with the reflector
                // type unchanged, returns the value just set.
                if (TPSSettings.ReflectorType == TPSReflectorType.Prism || TPSSettings.ReflectorType == TPSReflectorType.ReflectorLongRange)
                    TargetIR.Height = value;
                else
                    TargetRL.Height = value;
            }
        }
    }

    // Setting of rod poles
    public class TPoleSettings
    {
        public string Name;
        public double PoleLength;
        public int NReflector;
        public double ReflectorDist;
        public double CalcTolerance;

        public TPoleSettings()
        {
            Reset();
        }

        /// <summary>
        /// Only the parameterless constructor runs these defaults; units are not fixed by this
        /// class.
        /// </summary>
        private void Reset()
        {
            Name = "Default";
            PoleLength = 0.5;
            NReflector = 5;
            ReflectorDist = 0.1;
            CalcTolerance = 0.01;
        }
    }
}
