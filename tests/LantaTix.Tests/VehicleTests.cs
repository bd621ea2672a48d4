/*
 * Drives a CarItem and its SimVehicle frame by frame, with no page, screen or timers. Each test
 * builds a fresh car at (1000, 1000) with a heading, then calls MoveCar with fixed steering, brake
 * and a 1/60 s step. It checks the car's speed limits, braking into reverse, heading and turning.
 * The direction tests use the heading vector (sin r, -cos r), so r = 0 points up the screen.
 */
using System;
using Microsoft.Xna.Framework;
using BridaNia.Sprites;
using Xunit;

namespace LantaTix.Tests
{
    // The player car as the race drives it: CarItem.MoveCar on its Vehicle at 60 frames/s.
    public class VehicleTests
    {
        const float Frame = 1f / 60f;

        static CarItem NewCar(float rotation)
        {
            // Position is set before SetupRigidBody, and Rotation before ActualizeSimVehicle, so
            // the vehicle starts from both; the steering test reads SimVehicle.Position as (1000,
            // 1000).
            CarItem car = new CarItem();
            car.Position = new Vector2(1000, 1000);
            car.SetupRigidBody();
            car.Rotation = rotation;
            car.ActualizeSimVehicle();
            return car;
        }

        static void Drive(CarItem car, float steering, bool brake, float seconds)
        {
            // Float steps add up, so the frame count is about seconds * 60 and can be one more.
            for (float t = 0; t < seconds; t += Frame)
                car.MoveCar(steering, brake, Frame);
        }

        [Fact]
        public void ReachesTopSpeedAndNeverExceedsMaxSpeed()
        {
            CarItem car = NewCar(0);
            float top = 0;
            for (int i = 0; i < 8 * 60; i++)
            {
                car.MoveCar(0, false, Frame);
                Assert.True(car.SimVehicle.Speed <= car.SimVehicle.MaxSpeed + 0.01f);
                top = Math.Max(top, car.RealSpeed);
            }
            Assert.True(car.SimVehicle.Speed >= car.SimVehicle.MaxSpeed * 0.99f);
            // RealSpeed is the speed value checked here, not SimVehicle.Speed, which is checked
            // against MaxSpeed above.
            Assert.InRange(top, 200f, 270f);

            // A booster raises the cap to 270, then the game lowers it 20 per second.
            car.SimVehicle.MaxSpeed = 270;
            Drive(car, 0, false, 3);
            // More than 20 above the normal cap shows that the raised cap was really reached.
            Assert.True(car.SimVehicle.Speed > car.SimVehicle.NormalMaxSpeed + 20);
            while (car.SimVehicle.MaxSpeed > car.SimVehicle.NormalMaxSpeed)
            {
                // Each frame lowers the cap by 1000/60/50 ≈ 0.333, which is 20 per second at 60
                // frames; from 270 it reaches NormalMaxSpeed and the loop ends.
                car.SimVehicle.MaxSpeed = Math.Max(car.SimVehicle.MaxSpeed - 1000f / 60f / 50f, car.SimVehicle.NormalMaxSpeed);
                car.MoveCar(0, false, Frame);
                Assert.True(car.SimVehicle.Speed <= car.SimVehicle.MaxSpeed + 0.01f);
            }
        }

        [Fact]
        public void BrakesToAStopThenReversesWhileBrakeIsHeld()
        {
            CarItem car = NewCar(0);
            Drive(car, 0, false, 8);

            float seconds = 0;
            // The 5 s limit ends the loop even if the car never slows below 0.2.
            while (car.Speed > 0.2f && seconds < 5)
            {
                car.MoveCar(0, true, Frame);
                seconds += Frame;
            }
            Assert.InRange(seconds, 0.5f, 2.5f);

            float y = car.Position.Y;
            // Holding the brake after the stop must reverse the car: RealSpeed goes below -20.
            Drive(car, 0, true, 2);
            Assert.True(car.RealSpeed < -20);
            Assert.True(car.Position.Y > y); // backwards, heading up the screen
        }

        [Fact]
        public void MovesAlongItsHeading()
        {
            foreach (float r in new float[] { 0, 1, MathHelper.PiOver2, 2.5f, -2f })
            {
                CarItem car = NewCar(r);
                Vector2 start = car.Position;
                Drive(car, 0, false, 1);

                Vector2 way = car.Position - start;
                Assert.True(way.Length() > 20);
                way.Normalize();
                // A dot product above 0.999 means the path is within about 2.6 degrees of the
                // heading, for example (0, -1) at r = 0 and (1, 0) at r = π/2.
                Assert.True(Vector2.Dot(way, new Vector2((float)Math.Sin(r), -(float)Math.Cos(r))) > 0.999f);
                Assert.Equal(r, car.Rotation, 3);
            }
        }

        [Fact]
        public void SteeringBelowZeroTurnsClockwiseOnlyWhileMoving()
        {
            CarItem car = NewCar(0);
            car.SimVehicle.SetSteering(-0.3f);
            car.SimVehicle.SetThrottle(0, true);
            car.SimVehicle.SetBrakes(0);
            // With no throttle and no brakes, one 1 s update of a standing car must neither turn
            // nor move it.
            car.SimVehicle.Update(1);
            Assert.Equal(0f, car.SimVehicle.Rotation, 4);
            Assert.Equal(new Vector2(1000, 1000), car.SimVehicle.Position);

            // From about 80 km/h a steering of 0.3 takes a 90 degree corner within 2 s.
            foreach (float steering in new float[] { -0.3f, 0.3f })
            {
                car = NewCar(0);
                Drive(car, 0, false, 1);
                Drive(car, steering, false, 2);
                // Steering -0.3 must raise Rotation by more than π/2, which turns the heading from
                // up toward right, that is clockwise; +0.3 must lower it as much.
                Assert.True(car.Rotation * -Math.Sign(steering) > MathHelper.PiOver2);
            }
        }
    }
}
