// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors); it reports StandIn.Device.Tilt every frame.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    public sealed class Accelerometer
    {
        internal static readonly List<Accelerometer> Started = new List<Accelerometer>();

        public static bool IsSupported
        {
            // Always true in this stub, while the phone's Accelerometer.IsSupported reports
            // whether the device has the sensor.
            get { return true; }
        }

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            if (!Started.Contains(this))
                Started.Add(this);
        }

        public void Stop()
        {
            Started.Remove(this);
        }

        internal void Report(Vector3 acceleration)
        {
            CurrentValueChanged?.Invoke(this, new SensorReadingEventArgs<AccelerometerReading>
            {
                SensorReading = new AccelerometerReading { Acceleration = acceleration }
            });
        }
    }
}
