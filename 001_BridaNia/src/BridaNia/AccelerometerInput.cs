/*
 * Smooths accelerometer readings into a moving average over the last ten samples. StartReading
 * attaches a handler when the device has a sensor. Each reading lands in RawValue and sets
 * IsActive, then goes under a lock into a ring buffer whose running sum gives Value. Until the
 * first reading arrives, Value and RawValue stay zero and IsActive stays false.
 */
using System;
using System.Linq;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;

namespace BridaNia
{
    public class AccelerometerInput
    {
        const int samplesCount = 10;

        public Vector3 RawValue = Vector3.Zero;
        public Vector3 Value = Vector3.Zero;
        public bool IsActive = false;

        Vector3[] accelMemory = new Vector3[samplesCount];
        Vector3 accelSum = Vector3.Zero;
        bool memoryInitialized = false;
        int bufferIndex = 0;
        Accelerometer accel;

        /// <summary>
        /// Start reading accelerometer value
        /// </summary>
        public void StartReading()
        {
            if (Accelerometer.IsSupported)
            {
                accel = new Accelerometer();
                accel.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(accel_CurrentValueChanged);
                accel.Start();
            }
        }

        /// <summary>
        /// Stop reading accelerometer value
        /// </summary>
        public void StopReading()
        {
            if (accel != null)
                accel.Stop();
        }

        /// <summary>
        /// Accelerometer value changed event
        /// </summary>
        void accel_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            RawValue = e.SensorReading.Acceleration;

            IsActive = true;

            lock (accelMemory) // to avoid thread collisions
            {
                // initialize samples
                if (!memoryInitialized)
                {
                    for (int i = 0; i < samplesCount; i++)
                        accelMemory[i] = RawValue;

                    // The first reading fills every slot, so the average starts at that reading
                    // instead of ramping up from zero.
                    accelSum = RawValue * samplesCount;
                    memoryInitialized = true;
                }

                // The slot now selected holds the oldest sample, the one about to be replaced.
                bufferIndex++;

                // go to the begin of memory
                if (bufferIndex >= samplesCount) bufferIndex = 0;

                // ignore small accelerometer changes (from user shaking)
                if (Math.Abs(accelMemory[bufferIndex].X - RawValue.X) < 0.03f)
                    RawValue.X = accelMemory[bufferIndex].X;
                // X and Y (not Z) snap back to the evicted sample when within 0.03, and RawValue
                // keeps the snapped value.
                if (Math.Abs(accelMemory[bufferIndex].Y - RawValue.Y) < 0.03f)
                    RawValue.Y = accelMemory[bufferIndex].Y;

                // count average of value in memory
                accelSum += RawValue;
                // Example: a sum.X of 0 over ten slots, with new X 0.5 replacing 0, gives sum.X
                // 0.5 and Value.X 0.05.
                accelSum -= accelMemory[bufferIndex];

                accelMemory[bufferIndex] = RawValue;

                // return value 
                Value = accelSum / samplesCount;
            }
        }
    }
}
