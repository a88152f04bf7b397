// Stand-in for Android.Hardware sensors: the phone's sensors, whose readings the host pushes.
using System;
using System.Collections.Generic;

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1,
        MagneticField = 2,
        Orientation = 3,
        Gyroscope = 4,
        Light = 5,
        Pressure = 6,
        Gravity = 9,
        LinearAcceleration = 10,
        RotationVector = 11,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }

    public enum SensorStatus
    {
        NoContact = -1,
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    public partial class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type)
        {
            Type = type;
            Name = type.ToString();
        }

        public SensorType Type { get; private set; }
        public string Name { get; private set; }
    }

    public partial class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, float[] values)
        {
            Sensor = sensor;
            Values = new List<float>(values);
            Accuracy = SensorStatus.AccuracyHigh;
            Timestamp = DateTime.UtcNow.Ticks * 100;
        }

        public Sensor Sensor { get; private set; }
        public IList<float> Values { get; private set; }
        public SensorStatus Accuracy { get; private set; }
        public long Timestamp { get; private set; }
    }

    public partial interface ISensorEventListener : Android.Runtime.IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public partial class SensorManager : Java.Lang.Object
    {
        readonly Dictionary<SensorType, Sensor> sensors = new Dictionary<SensorType, Sensor>();
        readonly List<KeyValuePair<Sensor, ISensorEventListener>> listeners = new List<KeyValuePair<Sensor, ISensorEventListener>>();

        SensorManager()
        {
            foreach (var t in new[] { SensorType.Accelerometer, SensorType.MagneticField, SensorType.Orientation })
                sensors[t] = new Sensor(t);
        }

        /// <summary>The device's sensor service, as GetSystemService(SensorService) gives it.</summary>
        public static SensorManager Instance { get { return (SensorManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.SensorService); } }

        public Sensor GetDefaultSensor(SensorType type)
        {
            lock (sensors)
            {
                Sensor s;
                return sensors.TryGetValue(type, out s) ? s : null;
            }
        }

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (listener == null || sensor == null) return false;
            lock (listeners) listeners.Add(new KeyValuePair<Sensor, ISensorEventListener>(sensor, listener));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (listeners) listeners.RemoveAll(p => p.Value == listener);
        }

        // ---- the host's side ----

        /// <summary>Fits or removes a sensor of the phone.</summary>
        public void SetSensorPresent(SensorType type, bool present)
        {
            lock (sensors)
            {
                if (!present) sensors.Remove(type);
                else if (!sensors.ContainsKey(type)) sensors[type] = new Sensor(type);
            }
        }

        /// <summary>A reading of a sensor, handed to the listeners registered for it.</summary>
        public void Push(SensorType type, params float[] values)
        {
            Sensor s = GetDefaultSensor(type);
            if (s == null) return;
            var targets = new List<ISensorEventListener>();
            lock (listeners)
                foreach (var p in listeners)
                    if (p.Key == s) targets.Add(p.Value);
            foreach (var l in targets) l.OnSensorChanged(new SensorEvent(s, values));
        }

        /// <summary>
        /// Rotation matrix from device to world axes (East, North, Up) given gravity and the geomagnetic
        /// field in device axes: East = field x gravity, North = gravity x East, both normalised.
        /// False when the phone is in free fall or the field is parallel to gravity.
        /// </summary>
        public static bool GetRotationMatrix(float[] R, float[] I, float[] gravity, float[] geomagnetic)
        {
            double ax = gravity[0], ay = gravity[1], az = gravity[2];
            double ex = geomagnetic[0], ey = geomagnetic[1], ez = geomagnetic[2];
            double hx = ey * az - ez * ay, hy = ez * ax - ex * az, hz = ex * ay - ey * ax;
            double normH = Math.Sqrt(hx * hx + hy * hy + hz * hz);
            double normA = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (normH < 0.1 || normA < 0.1) return false;
            hx /= normH; hy /= normH; hz /= normH;
            ax /= normA; ay /= normA; az /= normA;
            double mx = ay * hz - az * hy, my = az * hx - ax * hz, mz = ax * hy - ay * hx;
            if (R != null)
            {
                if (R.Length == 9)
                {
                    R[0] = (float)hx; R[1] = (float)hy; R[2] = (float)hz;
                    R[3] = (float)mx; R[4] = (float)my; R[5] = (float)mz;
                    R[6] = (float)ax; R[7] = (float)ay; R[8] = (float)az;
                }
                else if (R.Length == 16)
                {
                    R[0] = (float)hx; R[1] = (float)hy; R[2] = (float)hz; R[3] = 0;
                    R[4] = (float)mx; R[5] = (float)my; R[6] = (float)mz; R[7] = 0;
                    R[8] = (float)ax; R[9] = (float)ay; R[10] = (float)az; R[11] = 0;
                    R[12] = 0; R[13] = 0; R[14] = 0; R[15] = 1;
                }
            }
            if (I != null)
            {
                // Inclination: the field's direction in world axes (North, Up components).
                double invE = 1.0 / Math.Sqrt(ex * ex + ey * ey + ez * ez);
                double c = (ex * mx + ey * my + ez * mz) * invE;
                double s = (ex * ax + ey * ay + ez * az) * invE;
                if (I.Length == 9)
                {
                    I[0] = 1; I[1] = 0; I[2] = 0;
                    I[3] = 0; I[4] = (float)c; I[5] = (float)s;
                    I[6] = 0; I[7] = (float)-s; I[8] = (float)c;
                }
                else if (I.Length == 16)
                {
                    Array.Clear(I, 0, 16);
                    I[0] = 1; I[5] = (float)c; I[6] = (float)s; I[9] = (float)-s; I[10] = (float)c; I[15] = 1;
                }
            }
            return true;
        }

        /// <summary>Azimuth (about -Z), pitch (about X) and roll (about Y), in radians, from a rotation matrix.</summary>
        public static float[] GetOrientation(float[] R, float[] values)
        {
            if (R.Length == 9)
            {
                values[0] = (float)Math.Atan2(R[1], R[4]);
                values[1] = (float)Math.Asin(-R[7]);
                values[2] = (float)Math.Atan2(-R[6], R[8]);
            }
            else
            {
                values[0] = (float)Math.Atan2(R[1], R[5]);
                values[1] = (float)Math.Asin(-R[9]);
                values[2] = (float)Math.Atan2(-R[8], R[10]);
            }
            return values;
        }
    }
}
