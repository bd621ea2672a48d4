/*
 * Holds the state shared by player and computer cars: four textures, handling values chosen by car
 * name, and a rigid-body Vehicle that does the physics. LoadCarByName must run before
 * SetupRigidBody, which copies the speed coefficient, throttle and brake into the Vehicle and
 * places it at the sprite's Position and Rotation. Each frame MoveCar turns steering and brake
 * input into Vehicle controls, steps the simulation and copies pose and speed back, negating
 * rotation between the two. SetupOrientedRectangle rebuilds the collision rectangle that
 * Sprite.IsColliding tests, and ActualizeSimVehicle pushes a pose set from outside back into the
 * Vehicle.
 */
using System;
using System.Linq;
using SlXnaApp1_test;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BridaNia.Sprites.RigidBodySimulation;

namespace BridaNia.Sprites
{
    public class CarItem : Sprite
    {
        /// <summary>
        /// Scale for Speed: MoveCar maps a Vehicle speed of 270 to this value.
        /// </summary>
        protected const float MAX_SPEED = 3.5f;
        protected const float MAX_REVERSE_SPEED = -1f;
        protected const float MAX_THROTTLE = 44f;
        protected const float CAMERA_ZOOM_FACTOR = 3f;
        protected const float THROTTLE_COEF = 0.018f;
        /// <summary>
        /// Below this Speed, holding brake drives the car backward instead of braking.
        /// </summary>
        protected const float DECCELERATION_START = 0.2f;
         protected const float DECCELERATION_COEF = 0.05f;
         /// <summary>
         /// Game-scale speed used by the AI and braking logic; RealSpeed is the value meant for
         /// display.
         /// </summary>
         public float Speed = 0f;
        public  float RealSpeed =0f;
        public float SpeedCoef = 1;
        public float DefaultSpeedCoef = 1;
        public float Drag = 20f; // higher is lower deccel
        public float Throttle = 32f; // higher is higher accel & loose ctrl
        public float Brake = 60f; //higher is higher brake eff 
        public bool QuadWheel = true;
         public bool LightsOn = false;
         public bool BrakeOn = false;

         public Texture2D TextureStop;
         public Texture2D TextureLight;
         public Texture2D TextureLightStop;

      
         public bool IsInCollision = false;

        public Vehicle SimVehicle = new Vehicle();
         /// <summary>
         /// Ratio of the named car's full speed coefficient to the damped one used for physics; it
         /// scales RealSpeed back up.
         /// </summary>
         float displaySpeedFix=1;


        public void LoadCarByName(string carName, ContentManager content)
        {
            // Four textures share this prefix, with suffixes for lights, brake lights and both; a
            // missing asset makes Load throw.
            string s1 = "PlayerCars\\img_car_" + carName;
            Texture = content.Load<Texture2D>(s1);
            TextureLight = content.Load<Texture2D>(s1+"_light");
            TextureStop = content.Load<Texture2D>(s1 + "_stop");
            TextureLightStop = content.Load<Texture2D>(s1 + "_light_stop");


            // Names not listed keep whatever handling values the fields already hold.
            if (carName == "fabia")
            {
                SpeedCoef = 1.06f;
                Drag = 20f;
                Throttle = 32f;
                Brake = 60;
                QuadWheel = false;
            }
            else if (carName == "fabia_montecarlo")
            {
                SpeedCoef = 0.89f;
                Drag = 19f;
                Throttle = 28f;
                Brake = 45;
                QuadWheel = false;
            }
            else if (carName == "fabia_s2000")
            {
                SpeedCoef = 0.93f;
                Drag = 20f;
                Throttle = 44f;
                Brake = 70;
                QuadWheel = true;
            }
            else if (carName == "octavia")
            {
                SpeedCoef = 1.05f;
                Drag = 20f;
                Throttle = 32f;
                Brake = 60;
                QuadWheel = false;
            }
            else if (carName == "superb_combi")
            {
                SpeedCoef = 1.15f;
                Drag = 20f;
                Throttle = 35f;
                Brake = 50;
                QuadWheel = true;
            }
            else if (carName == "yeti")
            {
                SpeedCoef = 0.93f;
                Drag = 20f;
                Throttle = 29f;
                Brake = 45;
                QuadWheel = false;
            }

            DefaultSpeedCoef = SpeedCoef;
            // Only a quarter of the difference from 1 reaches the physics: 1.15 becomes 1.0375,
            // and displaySpeedFix becomes 1.15 / 1.0375 ≈ 1.108.
            SpeedCoef = 1 + (SpeedCoef - 1) / 4;
            displaySpeedFix = DefaultSpeedCoef / SpeedCoef;
        }

        public void SetupRigidBody()
        {
            SimVehicle.Setup(new Vector2(3f+.0f, 8f+.0f)/2, 5f);
            // The Vehicle's rotation is the negative of the sprite's, as in MoveCar and
            // ActualizeSimVehicle.
            SimVehicle.SetLocation(Position, Rotation);
            // NormalMaxSpeed keeps this baseline alongside MaxSpeed.
            SimVehicle.MaxSpeed = SpeedCoef*213.20757f;
            SimVehicle.NormalMaxSpeed = SimVehicle.MaxSpeed;
            SimVehicle.ThrottleParam = Throttle;
            SimVehicle.BrakeParam = Brake;
        }
        public void SetupOrientedRectangle()
        {
            float coef = 0.45f;
            // Starts from an axis-aligned box 0.45 times the sprite size, offset by the scaled
            // anchor. Its corners run in order round the box, and CollidesWith walks them as
            // consecutive edges.
            OrientedRectangle[0] = Position + DrawShift - AnchorPoint * coef;
           OrientedRectangle[1] = OrientedRectangle[0] + new Vector2(Size.X * coef, 0);
           OrientedRectangle[2] = OrientedRectangle[0] + new Vector2(Size.X * coef, Size.Y * coef);
           OrientedRectangle[3] = OrientedRectangle[0] + new Vector2(0, Size.Y * coef);

           float shiftRedDef = OrientedRectangle[1].X - OrientedRectangle[0].X;
           // Moves the top edge so the box is as tall as it is wide, keeping the bottom edge: Size
           // (100, 200) gives 45 × 90, then 45 × 45.
           OrientedRectangle[0] = OrientedRectangle[3] - new Vector2(0, shiftRedDef);
           OrientedRectangle[1] = OrientedRectangle[2] - new Vector2(0, shiftRedDef);

           
           // Each side is then pulled in by 20 horizontally and by 8 vertically.
           Vector2 redDef = new Vector2(20f, 8f);
           OrientedRectangle[0] += new Vector2(redDef.X, (redDef.Y));
           OrientedRectangle[1] += new Vector2(-redDef.X, (redDef.Y));
           OrientedRectangle[2] += new Vector2(-redDef.X, (-redDef.Y));
           OrientedRectangle[3] += new Vector2(redDef.X, (-redDef.Y));
           
           
           // Finally all four corners turn by Rotation about Position + DrawShift.
           Matrix Ori = Operations.GetRotationMatrixAroundPosition(Position + DrawShift, Rotation);
           for (int i = 0; i < 4; i++) OrientedRectangle[i] = Vector2.Transform(OrientedRectangle[i], Ori);
        }

        public Texture2D SelectCarTexture()
        {
            // AnchorPoint and Size are reset on every call and change with the lights, which
            // changes the collision box and the AI turn length.
            AnchorPoint = new Vector2(Texture.Width / 2f, Texture.Height / 2f);
            Size = new Vector2(Texture.Width, Texture.Height);
               
            if (LightsOn)
            {
                // With lights on, the anchor sits half the base texture's width above the bottom
                // of the light texture.
                AnchorPoint = new Vector2(Texture.Width / 2f, TextureLight.Height - Texture.Width / 2f);
                Size = new Vector2(TextureLight.Width, TextureLight.Height);
            }

            // The brake and light flags together pick one of the four textures.
            if (BrakeOn)
            {
                if (LightsOn) return TextureLightStop;
                else return TextureStop;
            }
            else
            {
                if (LightsOn) return TextureLight;
                else return Texture;
            }
        }

        public void MoveCar(float accValue, bool brake, float timeStep)
        {
            // While in collision the Vehicle is not stepped and the pose stays put, but the
            // rectangle is still rebuilt.
            if (!IsInCollision)
            {
                float throttle = (brake) ? 0 : 1;
                float brakeValue = (brake) ? 1 : 0;

                // At Speed ≤ 0.2 the brake input becomes a reverse throttle of -0.5 with no brake.
                if (Speed <= DECCELERATION_START && brake)
                {
                    throttle = -0.5f;
                    brakeValue = 0;
                }

                float thr = throttle;
                // Throttle, forward or reverse, is multiplied by 1.8 while RealSpeed is at most
                // 130.
                if (RealSpeed <= 130)
                    thr = thr * 1.8f;
                else
                    thr = thr * 1f;
               
                SimVehicle.SetSteering(accValue);
                SimVehicle.SetThrottle(thr, QuadWheel);
                SimVehicle.SetBrakes(brakeValue);

                float barr = 0.01f;
                // Steering past a small dead zone adds light braking, at most 0.09, reached at
                // |accValue| = 0.028. The stronger of this and the brake value set just above acts.
                if (Math.Abs(accValue) >= barr)
                {
                    float coef = Math.Min((Math.Abs(accValue) - barr) * 5, 0.09f);
                    SimVehicle.SetBrakes(coef);
                }

                SimVehicle.Update(timeStep);

                // Pose and speed come back from the Vehicle; a Vehicle speed of 135 gives a Speed
                // of 1.75.
                Position = SimVehicle.Position;
                Rotation = -SimVehicle.Rotation;

                Speed = SimVehicle.Speed / 270 * MAX_SPEED;
                // Scaled by displaySpeedFix, so it reflects the undamped speed coefficient.
                RealSpeed = SimVehicle.Speed*SimVehicle.SpeedSimulationCoef*displaySpeedFix;

            }

            SetupOrientedRectangle();
        }

        public void ActualizeSimVehicle()
        {
            // Needed after Position or Rotation is changed outside MoveCar, so the next Vehicle
            // step starts from that pose.
            SimVehicle.Position = Position;
            SimVehicle.Rotation = -Rotation;
        }
    }
}
