using Android.Content;
using Android.Hardware;
using Java.Lang;
using MIRITIA.Core;
using System.Linq;

namespace MIRITIA.Communication
{
    /// <summary>
    /// Compass port, to get the azimuth from the compass
    /// </summary>
    public class CompassPort : Serial
    {
        /// <summary>
        /// Compass ENGINE
        /// </summary>
        static SensorManager m_SensorManager;
        Sensor              m_sensor;
        CompassListener     m_CompassListener;

        public CompassPort(Context context)
            : base(context)
        {
            m_IsOpen = false;
            // The sensor manager is static, so every CompassPort shares the one from the most
            // recently built instance.
            m_SensorManager = (SensorManager)context.GetSystemService(Android.App.Activity.SensorService);
            // The legacy orientation sensor; on a device without it this is null and Open returns
            // false.
            m_sensor = m_SensorManager.GetDefaultSensor(SensorType.Orientation);
            m_CompassListener = new CompassListener(this);
        }

        /// <summary>
        /// Open legacy port
        /// </summary>
        /// <param name="comm"></param>
        /// <returns></returns>
        public override bool Open(CommSettings comm)
        {
            // Open reports false without registering anything when no orientation sensor exists.
            m_IsOpen = false;
            if (m_sensor != null)
            {
                // Fastest delay means every sensor event runs the full conversion and frame
                // processing below.
                m_SensorManager.RegisterListener(m_CompassListener, m_sensor, SensorDelay.Fastest);

                m_IsOpen = true;
                m_bConnected = true;
            }
            return m_IsOpen;
        }

        /// <summary>
        /// Close legacy port
        /// </summary>
        public override void Close()
        {
            m_IsOpen = false;
            m_bConnected = false;
            // Unregistering stops events, but m_Values keeps the last reading, so Azimuth stays
            // readable after Close.
            m_SensorManager.UnregisterListener(m_CompassListener);
        }

        /// <summary>
        /// Dispose legacy port
        /// </summary>
        /// <param name="bFinalDispose"></param>
        public override void Dispose(bool bFinalDispose)
        {
        }

        /// <summary>
        /// Write data in legacy port
        /// </summary>
        /// <param name="sendData"></param>
        /// <param name="bWaitResponse"></param>
        public override void WriteData(byte[] sendData, bool bWaitResponse)
        {
        }                  

        //============================================
        // Properties

        // is port open and listening
        public override bool IsOpen
        {
            get { return m_IsOpen; }
        }

        // PORT TYPE
        public override PortType Port
        {
            get { return PortType.Compass; }
        }

        /// <summary>
        /// Index 0 is azimuth, then pitch and roll, as the orientation sensor reports them.
        /// </summary>
        protected float[] m_Values = new float[3];

        public float[]      Values
        {
            get { return m_Values; }
        }

        public float        Azimuth
        {
            get { return m_Values[0]; }
        }
        //==============================================
        // INTERNAL CLASSES

        /// <summary>
        /// LEGACY port internal compass sensor listener
        /// </summary>
        class CompassListener : Java.Lang.Object, ISensorEventListener
        {
            CompassPort m_compass;
            public CompassListener(CompassPort compass)
            {
                m_compass = compass;
            }

            public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
            {
            }

            public void OnSensorChanged(SensorEvent e)
            {
                // A fresh array is taken for each event, so a caller holding the old Values array
                // sees a stable snapshot.
                m_compass.m_Values = e.Values.ToArray();
                // The frame passed on is azimuth, pitch and roll, comma-separated in the invariant format.
                byte[] btData = StringConverter.StringToByteArray(string.Join(",", m_compass.m_Values.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                m_compass.ProcessDataReceived(btData, btData.Length);
            }
        }
    }
}
