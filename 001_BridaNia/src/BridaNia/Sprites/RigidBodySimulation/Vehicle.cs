using System;
using Microsoft.Xna.Framework;

namespace BridaNia.Sprites.RigidBodySimulation
{
    /// <summary>
    /// Top-down rigid body of the player car on four wheels with a simple tyre model.
    /// Position is in map pixels; the body works in units of 3 px (a 32 px tile is about 11 units,
    /// the 3 x 8 unit box is 9 x 24 px). Speed is the signed speed along the heading in km/h, where
    /// 1 unit/s is 4 km/h, so even a boosted 270 km/h (about 200 px/s) stays under the 4 px a frame
    /// that GameScreen's wall response corrects at speed.
    /// Rotation is the sprite rotation negated: the car heads to (-sin, -cos) of it, y down.
    /// </summary>
    public class Vehicle
    {
        const float PIXELS_PER_UNIT = 3f;
        const float KMH_PER_UNIT = 4f;
        const float MAX_REVERSE = 0.35f; // part of MaxSpeed allowed backwards
        const float STEER_ANGLE = 1.1f; // front wheel angle (rad) per unit of steering
        const float DRIVE_COEF = 0.9f; // wheel force per throttle * ThrottleParam
        const float BRAKE_COEF = 0.85f; // wheel force per brakes * BrakeParam
        const float CORNERING = 40f; // side force per unit/s of side slip, per wheel
        const float GRIP = 62f; // most side force of a wheel, above it the wheel slides
        const float ROLLING_DRAG = 0.1f;
        const float AIR_DRAG = 0.0056f;
        const float STEP = 1f / 120f;

        public Vector2 Position = Vector2.Zero;
        public float Rotation = 0f;
        public float MaxSpeed = 213f;
        public float NormalMaxSpeed = 213f;
        public float ThrottleParam = 32f; // higher pulls harder
        public float BrakeParam = 60f; // higher brakes harder
        public float SpeedSimulationCoef = 1f; // Speed is already in km/h

        Vector2 halfSize = new Vector2(1.5f, 4f);
        float mass = 5f;
        float inertia = 30f;
        Vector2 velocity = Vector2.Zero; // units/s
        float spin = 0f; // rad/s, clockwise on screen (Rotation falls)
        float steering, throttle, brakes;
        bool quadWheel;
        Vector2 force = Vector2.Zero; // from AddForce, until the next Update
        float torque = 0f;

        public float Speed
        {
            get { return Vector2.Dot(velocity, ToWorld(new Vector2(0, -1))) * KMH_PER_UNIT; }
        }

        public void Setup(Vector2 halfSize, float mass)
        {
            this.halfSize = halfSize;
            this.mass = mass;
            inertia = mass * (halfSize.X * halfSize.X + halfSize.Y * halfSize.Y) / 3f;
        }

        public void SetLocation(Vector2 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
            velocity = Vector2.Zero;
            spin = 0f;
        }

        /// <summary>
        /// Below zero turns the car clockwise on the screen.
        /// </summary>
        public void SetSteering(float steering) { this.steering = steering; }

        /// <summary>
        /// Below zero drives backwards; quadWheel drives all four wheels, else the rear two.
        /// </summary>
        public void SetThrottle(float throttle, bool quadWheel)
        {
            this.throttle = throttle;
            this.quadWheel = quadWheel;
        }

        /// <summary>
        /// Every brake set since the last Update acts in the next one, the strongest of them;
        /// so a wall's brake, set after an Update, acts together with the driver's.
        /// </summary>
        public void SetBrakes(float brakes) { this.brakes = Math.Max(this.brakes, brakes); }

        /// <summary>
        /// Force and offset from the centre in world pixels, applied during the next Update.
        /// </summary>
        public void AddForce(Vector2 worldForce, Vector2 worldOffset)
        {
            Vector2 f = worldForce / PIXELS_PER_UNIT;
            Vector2 r = worldOffset / PIXELS_PER_UNIT;
            force += f;
            torque += r.X * f.Y - r.Y * f.X;
        }

        public void Update(float seconds)
        {
            int steps = (int)Math.Ceiling(seconds / STEP);
            for (int i = 0; i < steps; i++)
                Step(seconds / steps);
            force = Vector2.Zero;
            torque = 0f;
            brakes = 0f;

            // MaxSpeed caps the speed, so a falling MaxSpeed (after a boost) slows the car too.
            float speed = Speed;
            if (speed > MaxSpeed)
                velocity *= MaxSpeed / speed;
            else if (speed < -MaxSpeed * MAX_REVERSE)
                velocity *= -MaxSpeed * MAX_REVERSE / speed;
        }

        Vector2 ToWorld(Vector2 local)
        {
            return Vector2.Transform(local, Matrix.CreateRotationZ(-Rotation));
        }

        void Step(float dt)
        {
            Vector2 sum = force - (ROLLING_DRAG + AIR_DRAG * velocity.Length()) * velocity;
            float turn = torque;
            float wheelAngle = -steering * STEER_ANGLE;

            // Wheels 0, 1 front (steered), 2, 3 rear; the body's front is towards local -y.
            for (int i = 0; i < 4; i++)
            {
                bool front = i < 2;
                Vector2 offset = ToWorld(new Vector2(i % 2 == 0 ? -halfSize.X : halfSize.X, front ? -halfSize.Y : halfSize.Y));
                float angle = front ? wheelAngle : 0f;
                Vector2 forward = ToWorld(new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle)));
                Vector2 side = new Vector2(-forward.Y, forward.X);

                // Velocity of the tyre's patch on the road, split along and across the wheel.
                Vector2 patch = velocity + spin * new Vector2(-offset.Y, offset.X);
                float along = Vector2.Dot(patch, forward);
                float across = MathHelper.Clamp(-Vector2.Dot(patch, side) * CORNERING, -GRIP, GRIP);

                float pull = 0f;
                if (quadWheel || !front)
                    pull = throttle * ThrottleParam * DRIVE_COEF;
                // A brake stops the wheel but never pushes it backwards.
                pull -= Math.Sign(along) * Math.Min(brakes * BrakeParam * BRAKE_COEF, Math.Abs(along) * mass / 4f / dt);

                Vector2 wheelForce = forward * pull + side * across;
                sum += wheelForce;
                turn += offset.X * wheelForce.Y - offset.Y * wheelForce.X;
            }

            velocity += sum / mass * dt;
            spin += turn / inertia * dt;
            Position += velocity * PIXELS_PER_UNIT * dt;
            Rotation -= spin * dt;
        }
    }
}
