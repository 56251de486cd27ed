// Stands in for Android.Hardware: the sensor manager. The phone feeds accelerometer samples with
// SensorManager.Feed; each goes, on the caller's thread, to every listener registered for it.
using System.Collections.Generic;
using System.Linq;

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1,
        MagneticField = 2,
        Gyroscope = 4,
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
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    public class Sensor
    {
        internal Sensor(SensorType type)
        {
            Type = type;
        }

        public SensorType Type { get; }
    }

    public class SensorEvent
    {
        internal SensorEvent(Sensor sensor, float[] values)
        {
            Sensor = sensor;
            Values = values;
        }

        public Sensor Sensor { get; }
        public IList<float> Values { get; }
        /// <summary>
        /// These are Stopwatch ticks of the .NET clock, while Android gives nanoseconds since boot.
        /// </summary>
        public long Timestamp { get; } = System.Diagnostics.Stopwatch.GetTimestamp();
    }

    public interface ISensorEventListener
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public class SensorManager
    {
        internal static SensorManager Default { get; } = new SensorManager();

        static readonly object Lock = new object();
        static readonly Sensor Accelerometer = new Sensor(SensorType.Accelerometer);
        static readonly List<(ISensorEventListener Listener, Sensor Sensor)> Registered = new List<(ISensorEventListener, Sensor)>();

        SensorManager()
        {
        }

        /// <summary>
        /// How many listeners are registered now.
        /// </summary>
        public static int ListenerCount
        {
            get
            {
                lock (Lock)
                    return Registered.Select(r => r.Listener).Distinct().Count();
            }
        }

        /// <summary>
        /// The phone has an accelerometer only.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType type)
        {
            return type == SensorType.Accelerometer ? Accelerometer : null;
        }

        /// <summary>
        /// rateUs is ignored, so samples arrive only when Feed is called. OnAccuracyChanged is
        /// never called here, while Android reports accuracy changes to it.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
        {
            if (listener == null || sensor == null)
                return false;
            lock (Lock)
            {
                if (!Registered.Contains((listener, sensor)))
                    Registered.Add((listener, sensor));
            }
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (Lock)
                Registered.RemoveAll(r => r.Listener == listener);
        }

        public static void Feed(float x, float y, float z)
        {
            List<ISensorEventListener> listeners;
            lock (Lock)
                listeners = Registered.Where(r => r.Sensor == Accelerometer).Select(r => r.Listener).ToList();
            foreach (var listener in listeners)
                listener.OnSensorChanged(new SensorEvent(Accelerometer, new[] { x, y, z }));
        }
    }
}
