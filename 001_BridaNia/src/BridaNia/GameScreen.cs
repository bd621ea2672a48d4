/*
 * Runs one driving mission on the phone: it loads a map, sounds, dashboard textures and localized
 * labels, then each frame advances the ride timer, steers the player car from the accelerometer,
 * brakes on touch, applies boosts, sets the engine pitch, moves AI cars and pedestrians and
 * resolves collisions. Draw renders a zoomed world rotated about a fixed screen point so the
 * player car always faces up, then the HUD and, while paused, the pause dialog. LoadContent must
 * run before Update, Draw or ReturnToGame, because they rely on the device, map and sprites it
 * sets. HideScreen and ReturnToGame bracket a visit to the settings page, and ShowPauseDialog
 * toggles the pause that Update and Draw both check. When the ride ends, Update forces braking
 * until the car nearly stops, stores a score on a win, and navigates to the result page once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SlXnaApp1_test;
using BridaNia.Sprites;
using LantaTix.Data;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Point = Microsoft.Xna.Framework.Point;

namespace BridaNia
{
    /// <summary>
    /// Holds all state for one ride. The pause and end-of-ride flags declared further down are read
    /// and written by Update, Draw, the pause handlers and the collision tests alike.
    /// </summary>
    public class GameScreen
    {
        private ContentManager content;
        private GraphicsDevice device;
        /// <summary>
        /// Set true as the last step of LoadContent and false in UnloadContent, so it reports
        /// whether the map and assets that Update and Draw use are present.
        /// </summary>
        public bool ContentLoaded = false;

        //ve hre
        private Map map;
        /// <summary>
        /// Threshold for the scaled steering input |accData / deg * 6| that triggers the slide
        /// sound; also used in the engine pitch formula as the width of the pitch sawtooth.
        /// </summary>
        private const float SLIDE_START = 0.4f;
        /// <summary>
        /// Speed used to normalise Car.Speed. In Draw, tileSize = 32 + (3.5 - |Speed|) * 4, which
        /// gives 46 at standstill and 32 at speed 3.5, so the view zooms out as the car speeds up.
        /// </summary>
        private const float MAX_SPEED = 3.5f;
        private const float CAMERA_ZOOM_FACTOR = 4.0f;

        //zvuky
        private SoundEffectInstance sndMotorInstance;
        private SoundEffect sndSlide;
        private SoundEffect sndBonus;
        private SoundEffect sndBrakes;
        private SoundEffect sndFinish;
        private SoundEffect sndHit;
        private SoundEffect sndClick;

        //casovac
        TimeSpan startTime;
        /// <summary>
        /// Driving time since start, computed as e.TotalTime - startTime; pauses are excluded
        /// because ContinueGame moves startTime forward by the pause length.
        /// </summary>
        TimeSpan gameTime; //cas od startu jizdy
        /// <summary>
        /// Total time of the last unpaused Update. ContinueGame subtracts it from the resume time
        /// to get the pause length.
        /// </summary>
        TimeSpan pausedTime;

        /// <summary>
        /// Screen size of one map tile, recomputed from the car speed at the start of every Draw.
        /// </summary>
        private float tileSize = 32;

        /// <summary>
        /// Extra scale for player and AI car textures on top of the speed-dependent zoom.
        /// </summary>
        private float carScale = 0.45f;
        /// <summary>
        /// Screen point the world rotates around and where the player car is drawn: horizontally
        /// centred, three quarters down. On a 480x800 viewport it is (240, 600).
        /// </summary>
        private Vector2 centerPosition;
        /// <summary>
        /// Started in LoadContent and ReturnToGame and stopped in HideScreen; Update reads its
        /// Value every frame.
        /// </summary>
        private AccelerometerInput accInput = new AccelerometerInput();

        //GUI
        private Texture2D txSpeedometer;
        private Texture2D txPedal;
        private Texture2D txPedalPressed;
        private Texture2D txTopPanel;
        private Texture2D txFinish;
        private Texture2D txTopFlag;
        private Texture2D txPause;

        private string strTime;
        private string strFlags;

        private string strButton1;
        private string strButton2;
        private string strButton3;

        private SpriteFont fTime;
        private SpriteFont fBigFlag;
        private SpriteFont fSmallFlag;
        private SpriteFont fButton;

        private Sprite spCompass;
        private Sprite spSpeed;

        /// <summary>
        /// Counts consecutive frames over the slide threshold. The slide sound plays when it passes
        /// 30, and the counter then restarts, so a long slide repeats the sound every 31 frames.
        /// </summary>
        private int slideCounter = 0;
        /// <summary>
        /// Read from stored settings in LoadContent and again in ReturnToGame; every sound call is
        /// guarded by it.
        /// </summary>
        private bool playSounds = true;
        /// <summary>
        /// Remembers whether the engine loop should be running, so ReturnToGame restarts it only if
        /// it was playing before the screen was hidden.
        /// </summary>
        private bool motorPlaying = true;

        /// <summary>
        /// About 33.3 ms, so the engine pitch is recalculated roughly 30 times per second instead
        /// of on every frame.
        /// </summary>
        private double pitchActualizeTime = 1000.0 / 30.0;
        private double pitchTime = 0;

        /// <summary>
        /// Either 240 or 270, chosen with the dial texture in LoadGUI; SetSpeedometer picks its
        /// needle mapping from this value.
        /// </summary>
        private float maxSpeedometerSpeed = 270;
        /// <summary>
        /// True until the first Update after LoadContent, which then captures startTime. The timer
        /// therefore starts on the first frame, not while assets load.
        /// </summary>
        private bool newGameStarted = true;

        /// <summary>
        /// Remaining duration of the forward push from a booster. When it runs out, afterBoostTime
        /// makes Update lower MaxSpeed back to normal step by step.
        /// </summary>
        private TimeSpan boostTime = TimeSpan.Zero;
        private bool afterBoostTime = false;

        public GameScreen(ContentManager contentManager)
        {
            content = contentManager;
        }

        /// <summary>
        /// The map is loaded before LoadGUI because LoadStrings reads map.TotalFlagsCount to choose
        /// the objective label.
        /// </summary>
        public void LoadContent(GraphicsDevice device, int missionNumber, string carName)
        {
            this.device = device;
            newGameStarted = true;
            map = new Map();
            map.LoadContent(missionNumber, carName, content, device);
            // The same formula is repeated in ReturnToGame, so the two must be kept in step.
            centerPosition = new Vector2(device.Viewport.Width / 2.0f, (device.Viewport.Height / 4.0f) * 3.0f);
            accInput.StartReading();

            playSounds = StoredData.GetVolumeState();

            SoundEffect engineSound = content.Load<SoundEffect>("Sounds\\motor");
            // The engine is the only looped sound. It is kept as an instance so it can be paused,
            // resumed and re-pitched; the other effects are played fire-and-forget.
            sndMotorInstance = engineSound.CreateInstance();
            sndMotorInstance.IsLooped = true;
            if (playSounds)
            {
                motorPlaying = true;
                sndMotorInstance.Play();
            }
            else
                motorPlaying = false;

            sndSlide = content.Load<SoundEffect>("Sounds\\slide");
            sndBonus = content.Load<SoundEffect>("Sounds\\bonus");
            sndBrakes = content.Load<SoundEffect>("Sounds\\brakes");
            sndFinish = content.Load<SoundEffect>("Sounds\\finish");
            sndHit = content.Load<SoundEffect>("Sounds\\hit");
            sndClick = content.Load<SoundEffect>("Sounds\\click");
            // Reset so the finish sound can play once in this ride. TestCollisions clears it after
            // the first finish.
            playFinish = true;

            LoadGUI(device, carName);

            //debug
            spDebugPoint.Texture = content.Load<Texture2D>("Debug\\point");
            // Debug sprites used only by DisplayOrientedRectangle. The point sprite is anchored at
            // its centre so it marks a corner exactly.
            spDebugPoint.Size = new Vector2(spDebugPoint.Texture.Width, spDebugPoint.Texture.Height);
            spDebugPoint.AnchorPoint = spDebugPoint.Size / 2.0f;
            spYellowRect.Texture = content.Load<Texture2D>("Debug\\yellowRect2");
            spYellowRect.Size = new Vector2(32, 32);

            //odpojeni screensaveru
            Microsoft.Xna.Framework.GamerServices.Guide.IsScreenSaverEnabled = false;

            ContentLoaded = true;
        }

        private void LoadGUI(GraphicsDevice device, string carName)
        {
            // Only the exact names "fabia" and "yeti" get the 240 dial; any other name, including
            // null, gets the 270 dial.
            if (carName == "fabia" || carName == "yeti")
            {
                txSpeedometer = content.Load<Texture2D>("UI_Images\\bg_compass_speedometer_240-hd");
                maxSpeedometerSpeed = 240;
            }
            else
            {
                txSpeedometer = content.Load<Texture2D>("UI_Images\\bg_compass_speedometer_270-hd");
                maxSpeedometerSpeed = 270;
            }

            txPedal = content.Load<Texture2D>("UI_Images\\btn_pedal_normal-hd");
            txPedalPressed = content.Load<Texture2D>("UI_Images\\btn_pedal_pressed-hd");
            txTopPanel = content.Load<Texture2D>("UI_Images\\black");
            txFinish = content.Load<Texture2D>("UI_Images\\mission_type_finish-hd");
            txTopFlag = content.Load<Texture2D>("UI_Images\\mission_type_checkpoint-hd");
            txPause = content.Load<Texture2D>("UI_Images\\pauza");

            fTime = content.Load<SpriteFont>("Fonts\\fTime");
            fBigFlag = content.Load<SpriteFont>("Fonts\\fBigFlag");
            fSmallFlag = content.Load<SpriteFont>("Fonts\\fSmallFlag");
            fButton = content.Load<SpriteFont>("Fonts\\fButton");

            LoadStrings();

            //kompas
            spCompass = new Sprite();
            spCompass.Texture = content.Load<Texture2D>("UI_Images\\img_pointer_compass-hd");
            spCompass.Size = new Vector2(spCompass.Texture.Width, spCompass.Texture.Height);
            // Needle positions are offsets from the bottom-right corner of the viewport so they
            // sit over the dial drawn in DisplayOverlayLayers; ReturnToGame recomputes them the
            // same way.
            spCompass.Position = new Vector2(device.Viewport.Width - 175, device.Viewport.Height - 17);
            // AnchorPoint is the pivot in texture pixels, passed as the draw origin in DrawSprite.
            spCompass.AnchorPoint = new Vector2(6, 9);

            //rychlomer
            spSpeed = new Sprite();
            spSpeed.Texture = content.Load<Texture2D>("UI_Images\\img_pointer_speedometer-hd");
            spSpeed.Size = new Vector2(spSpeed.Texture.Width, spSpeed.Texture.Height);
            spSpeed.Position = new Vector2(device.Viewport.Width - 71, device.Viewport.Height - 10);
            spSpeed.AnchorPoint = new Vector2(25, 5);
        }

        /// <summary>
        /// Reads strings_&lt;Language&gt;.xml and picks each label by its name attribute. A missing
        /// key leaves the field null. Because it is called again from ReturnToGame, the language
        /// current at that moment is used.
        /// </summary>
        private void LoadStrings()
        {
            //nacist texty na mapu
            XDocument doc = XDocument.Load("Resources/Texts/strings_" + Data.Constants.Language + ".xml");
            strTime = (from c in doc.Descendants("string")
                       where c.Attribute("name").Value == "l_hud_time"
                       select c.Value).FirstOrDefault();

            // A mission with no flags uses the laps label; the same TotalFlagsCount test selects
            // the HUD icon and the finish rule in TestCollisions.
            if (map.TotalFlagsCount == 0)
                strFlags = (from c in doc.Descendants("string")
                            where c.Attribute("name").Value == "l_hud_objective_laps"
                            select c.Value).FirstOrDefault(); //kolecko
            else
                strFlags = (from c in doc.Descendants("string")
                            where c.Attribute("name").Value == "l_hud_objective_checkpoints"
                            select c.Value).FirstOrDefault();//zastavka

            //rozpis tlacitek v menu
            strButton1 = (from c in doc.Descendants("string")
                          where c.Attribute("name").Value == "l_game_continue"
                          select c.Value).FirstOrDefault();
            strButton2 = (from c in doc.Descendants("string")
                          where c.Attribute("name").Value == "l_game_settings"
                          select c.Value).FirstOrDefault();
            strButton3 = (from c in doc.Descendants("string")
                          where c.Attribute("name").Value == "l_game_dasboard"
                          select c.Value).FirstOrDefault();
        }

        /// <summary>
        /// Stops input and the engine but leaves motorPlaying unchanged, so ReturnToGame can
        /// restore the engine to its earlier state.
        /// </summary>
        public void HideScreen()
        {
            accInput.StopReading();
            if (playSounds)
                sndMotorInstance.Stop();
        }

        /// <summary>
        /// ContentManager.Unload disposes every asset loaded through this manager, so LoadContent
        /// must run again before the next Update or Draw.
        /// </summary>
        public void UnloadContent()
        {
            map = null;
            content.Unload();
            ContentLoaded = false;
        }

        /// <summary>
        /// Per-frame step. The order is pause and stop checks, timer, timeout, input and braking,
        /// end-of-ride handling, car move, boost, sounds, AI movement, HUD needles, then
        /// collisions. Collisions run last so they correct the pose that Draw will show.
        /// </summary>
        public void Update(GraphicsDevice device, GameTimerEventArgs e)
        {
            // Set once the ride has navigated away or been quit; every later frame does nothing.
            if (stopTheGame)
                return;

            if (gamePaused)
            {
                // While paused, actualTime tracks the current total time, and pausedTime stays at
                // the last unpaused frame, so ContinueGame can measure the pause.
                actualTime = e.TotalTime.TotalMilliseconds;
                TestPauseDialog(device);
                return;
            }
            else
            {
                pausedTime = TimeSpan.FromMilliseconds(e.TotalTime.TotalMilliseconds);
            }

            // Frame time in seconds: a 16.67 ms frame gives 0.01667.
            float elapsedSec = (float)e.ElapsedTime.TotalMilliseconds / 1000.0f;

            //time
            if (!endOfGame)
            {
                // On the first frame after LoadContent startTime is captured and gameTime starts
                // at zero; after that gameTime is total time minus startTime.
                if (!newGameStarted)
                    gameTime = e.TotalTime - startTime;
                else
                {
                    startTime = e.TotalTime;
                    gameTime = TimeSpan.Zero;
                    newGameStarted = false;
                }
                // Example: Timeout 90 s and gameTime 30.5 s give 59.5 s remaining. Once endOfGame
                // is set this block stops running, so the clock freezes at the finish.
                map.RemainingTime = TimeSpan.FromSeconds(map.Timeout) - gameTime;
            }

            // Running out of time ends the ride as lost, with the display clamped to 00:00.000. A
            // ride already won keeps a non-negative frozen time, so it cannot reach this branch.
            if (map.RemainingTime < TimeSpan.Zero)
            {
                map.RemainingTime = TimeSpan.Zero;
                endOfGame = true;
                gameWon = false;
            }

            // Collision sound cooldown counts down by the frame time. A countdown that goes
            // negative is set to zero on the next frame; TestCarVsAICarsCollisions checks for
            // exactly zero.
            hitCarTimeout = hitCarTimeout.TotalMilliseconds > 0 ? hitCarTimeout - TimeSpan.FromMilliseconds(e.ElapsedTime.TotalMilliseconds) : TimeSpan.Zero;

            // Frame time in 60-per-second units: 33.3 ms gives 2.0. This is passed to the path
            // movement of AI cars and pedestrians.
            float elapsedFrames = (float)e.ElapsedTime.TotalMilliseconds * 60.0f / 1000.0f;

            //accelerometer
            float accData = accInput.Value.Y;
            if (!StoredData.GetOrientationState())
                accData = -accInput.Value.X;

            //brakes
            map.Car.BrakeOn = false;
            // After Continue is tapped, the same finger must not count as braking; touches are
            // ignored until one is released.
            if (!dontPlayBrake)
            {
                //brakes
                TouchCollection touches = TouchPanel.GetState();
                foreach (TouchLocation location in touches)
                {
                    if (location.State == TouchLocationState.Pressed)
                    {
                        map.Car.BrakeOn = true;
                        if (playSounds)
                            sndBrakes.Play(0.7f, 0, 0);
                    }
                    else if (location.State == TouchLocationState.Moved)
                        map.Car.BrakeOn = true;
                }
            }
            else
            {
                TouchCollection touches = TouchPanel.GetState();
                foreach (TouchLocation location in touches)
                    if (location.State == TouchLocationState.Released)
                        dontPlayBrake = false;
            }

            // After a win or a timeout the brakes are forced on. When Speed falls to 0.2 or below,
            // the ride stops and navigation happens once, because stopTheGame blocks all later
            // frames.
            if (endOfGame)
            {
                map.Car.BrakeOn = true;
                if (map.Car.Speed <= 0.2)
                {
                    //ukoncit jizdu
                    stopTheGame = true;
                    PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;

                    if (gameWon)
                    {
                        //namerene casy
                        double t;
                        // On timed missions t is the time used (Timeout minus remaining);
                        // otherwise the remaining time is taken as is.
                        if (map.Timeout > 0)
                            t = map.Timeout - map.RemainingTime.TotalSeconds;
                        else
                            t = map.RemainingTime.TotalSeconds;

                        //score
                        double s;
                        // Linear score between BestTime (MaxScore) and WorstTime (MinScore).
                        // Example: Best 60, Worst 120, Max 1000, Min 200, t = 90 gives 1000 - 800
                        // * 0.5 = 600. Only the lower bound is clamped, so t below BestTime scores
                        // above MaxScore.
                        if (t > map.WorstTime)
                            s = map.MinScore;
                        else
                            s = map.MaxScore - (map.MaxScore - map.MinScore) * ((t - map.BestTime) / (map.WorstTime - map.BestTime));

                        s = Math.Max(map.MinScore, s);
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to the
                        // even value.
                        StoredData.SetMissionReachedScore(Convert.ToInt32(s));
                        rootFrame.Navigate(new Uri("/MissionSuccess.xaml", UriKind.Relative));
                    }
                    else
                        rootFrame.Navigate(new Uri("/MissionFailed.xaml", UriKind.Relative));
                }
            }

            // Saves the corners from before this frame's move; TestCarVsTilesCollisions compares
            // the old and new centres to get the direction of travel.
            for (int g = 0; g < map.Car.OrientedRectangle.Length; g++)
                map.Car.LastOrientedRectangle[g] = map.Car.OrientedRectangle[g];

            //upravena vzorecek kvuli citlivosti uzivatelovy (0 je nejmensi citlivost) (9 je nejvetsi citlivost)
            float deg = 12.0f - (float)StoredData.GetSensitivity() + 1.0f;
            map.Car.MoveCar(accData / deg, map.Car.BrakeOn, elapsedSec);

            if (boostTime > TimeSpan.Zero)
            {
                // The push points along (cos(Rotation - pi/2), sin(Rotation - pi/2)); at Rotation
                // 0 that is (0, -1). It is applied again on every frame that boostTime stays
                // positive.
                float angle = map.Car.Rotation - (float)Math.PI / 2.0f;

                Vector2 forceDirection = new Vector2(-(float)Math.Cos(angle), -(float)Math.Sin(angle));
                map.Car.SimVehicle.AddForce(-forceDirection * 900.0f, -forceDirection * 64.0f);

                boostTime -= TimeSpan.FromMilliseconds(e.ElapsedTime.TotalMilliseconds);
                if (boostTime <= TimeSpan.Zero)
                {
                    boostTime = TimeSpan.Zero;
                    afterBoostTime = true;
                }
            }

            // After a boost MaxSpeed drops by 1 every 50 ms (20 per second) until it reaches
            // NormalMaxSpeed. With a normal maximum of 200, coming down from 270 would take 3.5 s.
            if (afterBoostTime)
            {
                map.Car.SimVehicle.MaxSpeed -= (float)e.ElapsedTime.TotalMilliseconds / 50.0f;
                if (map.Car.SimVehicle.MaxSpeed < map.Car.SimVehicle.NormalMaxSpeed)
                {
                    map.Car.SimVehicle.MaxSpeed = map.Car.SimVehicle.NormalMaxSpeed;
                    afterBoostTime = false;
                }
            }

            // Corners are rebuilt from the new pose so this frame's collision tests use where the
            // car is now.
            map.Car.SetupOrientedRectangle();

            // Minimum speed for the slide sound; missions 6 and 11 use the lower value 0.8.
            float minSpeedBreakPan = 1.5f;
            if (SlXnaApp1_test.Map.MisionNumber == 6 || SlXnaApp1_test.Map.MisionNumber == 11)
                minSpeedBreakPan = 0.8f;

            // The scaled test |accData / deg * 6| >= 0.4 means |accData / deg| >= 0.0667. With deg
            // 13 that needs a tilt of about 0.87.
            if (Math.Abs((accData / deg) * 6.0f) >= SLIDE_START && map.Car.Speed > minSpeedBreakPan)
            {
                slideCounter++;
                if (slideCounter > 30)
                {
                    slideCounter = 0;
                    if (playSounds)
                        sndSlide.Play();
                }
            }
            else
                slideCounter = 0;

            // Normalised speed: at Speed 3.5 this gives 1 / 1.06, about 0.943.
            float speed = (Math.Abs(map.Car.Speed) / MAX_SPEED) / 1.06f;

            pitchTime += e.ElapsedTime.TotalMilliseconds;

            // Subtracting the interval instead of zeroing it carries leftover time over, so
            // updates keep an average rate of 30 per second.
            if (pitchTime > pitchActualizeTime)
            {
                pitchTime -= pitchActualizeTime;

                float oldConstant = 30;
                // oldConstant cancels out, so newPitch is simply 5.99 * speed. Below 1 it is
                // scaled by 0.8. Otherwise, at normal max speed, the pitch is 0.6 plus the
                // fractional part times 0.4, a sawtooth from 0.6 to 1.0. Example: speed 0.5 gives
                // 2.995, so 0.6 + 0.995 * 0.4 = 0.998.
                float newSpeed = oldConstant + speed * map.Car.SimVehicle.NormalMaxSpeed;
                float newPitch = 5.99f * ((newSpeed - oldConstant) / map.Car.SimVehicle.NormalMaxSpeed);
                if (newPitch < 1.0f)
                    newPitch *= 0.8f;
                else
                {
                    if (map.Car.SimVehicle.MaxSpeed == map.Car.SimVehicle.NormalMaxSpeed)
                        newPitch = 0.6f + newPitch % 1.0f * SLIDE_START;
                    else
                        newPitch = map.Car.SimVehicle.MaxSpeed / 270f;
                }

                if (newPitch == float.NaN)
                    newPitch = 0;

                // SoundEffectInstance.Pitch accepts only -1 to 1, so the value is clamped before
                // it is assigned.
                newPitch = Math.Min(newPitch, 1);
                newPitch = Math.Max(newPitch, -1);

                sndMotorInstance.Pitch = newPitch;
            }

            // Pedestrians update their animation texture and walk their paths. AI cars also
            // rebuild their corners, which the collision pass needs later in this frame.
            foreach (Pedestrian car in map.Pedestrians)
            {
                car.ActualizeTexture(e);
                car.MoveObjectByPath(map.Paths, e, elapsedFrames);
            }

            foreach (AICar car in map.AICars)
            {
                car.MoveObjectByPath(map.Paths, e, elapsedFrames);
                car.SetupOrientedRectangle();
            }

            // The needles are set from the pre-collision pose; the collision pass may still nudge
            // the car slightly afterwards.
            SetCompass();
            SetSpeedometer();

            TestCollisions();
        }

        /// <summary>
        /// Handles taps while paused using the mouse state. Hit areas are measured from the
        /// top-left of the centred dialog: x from 16 to 310, and rows 136-198 (continue), 214-276
        /// (settings) and 293-355 (main menu). These must match the text offsets in
        /// DisplayPauseDialog.
        /// </summary>
        private void TestPauseDialog(GraphicsDevice device)
        {
            MouseState state = Mouse.GetState();
            if (state.LeftButton == ButtonState.Pressed)
            {
                // Tap position relative to the dialog. Example: on 480x800 with a 320x420 dialog
                // the origin is (80, 190), so a tap at (200, 350) becomes (120, 160), inside the
                // continue row.
                Point showedBeginning = new Point(state.X - (device.Viewport.Width / 2 - txPause.Width / 2), state.Y - (device.Viewport.Height / 2 - txPause.Height / 2));
                //pokracovat
                if (showedBeginning.X >= 16 && showedBeginning.X <= 310)
                {
                    if (showedBeginning.Y >= 136 && showedBeginning.Y <= 198)
                    {
                        ContinueGame(actualTime);
                        // The finger that tapped Continue is still down; this stops Update from
                        // treating it as braking until it is lifted.
                        dontPlayBrake = true;
                        if (playSounds)
                            sndClick.Play();
                    }

                    //nastaveni
                    if (showedBeginning.Y >= 214 && showedBeginning.Y <= 276)
                    {
                        // Leaves for settings. soundPlayed stops the click from repeating on later
                        // paused frames while the press is still reported; ReturnToGame clears it.
                        HideScreen();
                        Microsoft.Xna.Framework.GamerServices.Guide.IsScreenSaverEnabled = true;
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri("/Settings.xaml", UriKind.Relative));

                        if (playSounds && !soundPlayed)
                        {
                            sndClick.Play();
                            soundPlayed = true;
                        }
                    }

                    //ukoncit
                    if (showedBeginning.Y >= 293 && showedBeginning.Y <= 355)
                    {
                        // Quits to the main menu. stopTheGame makes every later Update return at
                        // once.
                        stopTheGame = true;
                        HideScreen();
                        Microsoft.Xna.Framework.GamerServices.Guide.IsScreenSaverEnabled = true;
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));

                        if (playSounds)
                            sndClick.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Moves startTime forward by the pause length. Example: startTime 10,000 ms, last unpaused
        /// frame 40,000, resume at 55,000 gives startTime 25,000, so gameTime is still 30,000 ms.
        /// </summary>
        private void ContinueGame(double totalMs)
        {
            gamePaused = false;
            if (playSounds)
            {
                motorPlaying = true;
                sndMotorInstance.Play();
            }

            startTime = TimeSpan.FromMilliseconds(startTime.TotalMilliseconds + (totalMs - pausedTime.TotalMilliseconds));
        }

        /// <summary>
        /// Points the compass needle at a flag, or at the finish in some flagless missions. The
        /// target flag only changes when another flag is closer than 70% of the current target's
        /// distance, which stops the needle flipping between flags at similar distances.
        /// </summary>
        private void SetCompass()
        {
            if (map.Flags.Count > 0)
            {
                //kompas k nejblizsimu flagu
                float[] s = new float[map.Flags.Count];
                for (int i = 0; i < map.Flags.Count; i++)
                    s[i] = Vector2.Distance(map.Car.Position, map.Flags[i].Position);

                int index = 0;
                float minDist = s[index];
                for (int i = 1; i < map.Flags.Count; i++)
                    if (s[i] < minDist)
                    {
                        minDist = s[i];
                        index = i;
                    }

                // A stale index (reset to -1 on pickup, or past the end of the shrunken list) is
                // replaced by the nearest flag. Example of the 70% rule: current target at 100 and
                // another at 69 switches; another at 75 keeps the target.
                if (nearestFlagIndex != -1 && nearestFlagIndex < map.Flags.Count)
                {
                    float len = s[nearestFlagIndex];
                    if (len * 0.7f > minDist)
                        nearestFlagIndex = index;
                }
                else
                    nearestFlagIndex = index;

                Vector2 diffVect = (map.Flags[nearestFlagIndex].Position) - map.Car.Position;
                // atan2 gives the world direction to the target. Adding pi/2 and subtracting the
                // car rotation makes the needle relative to the car's facing, which is screen-up.
                float angle = (float)(Math.Atan2(diffVect.Y, diffVect.X)) + (float)Math.PI / 2.0f - map.Car.Rotation;
                spCompass.Rotation = angle;
            }
            else if (SlXnaApp1_test.Map.MisionNumber == 2 || SlXnaApp1_test.Map.MisionNumber == 6 || SlXnaApp1_test.Map.MisionNumber == 10 || SlXnaApp1_test.Map.MisionNumber == 11)
            {
                //kompas k cili
                Vector2 diffVect = (map.Finish.Position + map.Finish.Size / 2) - map.Car.Position;
                float angle = (float)(Math.Atan2(diffVect.Y, diffVect.X)) + (float)Math.PI / 2.0f - map.Car.Rotation;
                spCompass.Rotation = angle;
            }
        }

        /// <summary>
        /// Maps RealSpeed to a needle angle. The speed is first reshaped as speed squared /
        /// (DefaultSpeedCoef * 213), then placed on two linear segments: -0.115 rad at 0, angChange
        /// at the knee (180 or 200), and about 3.16 rad at the dial maximum.
        /// </summary>
        private void SetSpeedometer()
        {
            float ang1 = -0.115f;
            float ang2 = 3.1615927f;
            float speed = map.Car.RealSpeed;

            if (maxSpeedometerSpeed == 270)
            {
                float angChange = 2.3707964f;
                speed = Math.Min(speed, 270);

                // Example with DefaultSpeedCoef 1: maxSpeed 213; RealSpeed 150 gives coef 0.704,
                // squared 0.496, shown speed 105.6, fraction 0.587 of 180, so the needle is at
                // -0.115 + 0.587 * 2.486 = 1.344 rad.
                float maxSpeed = map.Car.DefaultSpeedCoef * 213;
                float coef = speed / maxSpeed; //postupne se s ryhlosti zpomaluje nabor rychlosti
                coef *= coef;
                speed = coef * maxSpeed;
                speed = Math.Min(speed, 270);

                if (speed <= 180)
                {
                    float per = (Math.Abs(speed) / 180.0f);
                    spSpeed.Rotation = ang1 + per * (angChange - ang1);
                }
                else
                {
                    // Above the knee, the range from 180 to 270 maps onto angChange to ang2.
                    // Example: 225 gives 0.5, so 2.371 + 0.5 * 0.791 = 2.766 rad.
                    float per = ((Math.Abs(speed) - 180) / (maxSpeedometerSpeed - 180));
                    spSpeed.Rotation = angChange + per * (ang2 - angChange);
                }
            }
            else
            {
                // The 240 dial has its knee at 200 with a larger angle, so more of the needle
                // sweep covers the lower speeds.
                float angChange = 2.8615928f;
                speed = Math.Min(speed, 240);

                float maxSpeed = map.Car.DefaultSpeedCoef * 213;
                float coef = speed / maxSpeed; //postupne se s ryhlosti zpomaluje nabor rychlosti
                coef *= coef;
                speed = coef * maxSpeed;
                speed = Math.Min(speed, 240);

                if (speed <= 200)
                {
                    float per = (Math.Abs(speed) / 200.0f);
                    spSpeed.Rotation = ang1 + per * (angChange - ang1);
                }
                else
                {
                    float per = ((Math.Abs(speed) - 200) / (maxSpeedometerSpeed - 200));
                    spSpeed.Rotation = angChange + per * (ang2 - angChange);
                }
            }
        }

        /// <summary>
        /// Draws the world around the car: tiles, items, AI cars and pedestrians are scaled about
        /// the car position, shifted so the car lands on centerPosition, and rotated by minus the
        /// car rotation about that point. The car itself is drawn unrotated, so it always points up
        /// the screen.
        /// </summary>
        public void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTimerEventArgs e)
        {
            int width = device.Viewport.Width;
            int height = device.Viewport.Height;

            float angle = -map.Car.Rotation;

            //auto
            Texture2D texture = map.Car.SelectCarTexture();

            // Speed-dependent zoom. Example: Speed 2 gives 32 + 1.5 * 4 = 38; with 32-pixel map
            // tiles the scale is 1.1875.
            tileSize = 32 + ((MAX_SPEED - Math.Abs(map.Car.Speed)) * 4);
            Vector2 scale = new Vector2(tileSize / map.TileWidth, tileSize / map.TileHeight);
            // Culling margin beyond the screen edges. At rest with 32-pixel tiles it is 46 * 1.7 *
            // 1.4375, about 112 pixels.
            float padding = tileSize * 1.7f * scale.X;

            // Top-left corner for the car texture, placed so the car's anchor point falls on
            // centerPosition.
            Vector2 realPosition = centerPosition - map.Car.AnchorPoint * carScale * scale;
            Vector2 position = map.Car.Position + map.Car.DrawShift;
            // World offset that, once subtracted, brings the car to centerPosition.
            // DrawSpriteOnPlan uses it for every world sprite.
            Vector2 moveScreen = position - realPosition - map.Car.AnchorPoint * carScale * scale;

            // Equals position * (1 - scale); adding it makes scaling happen about the car position
            // rather than the world origin.
            Vector2 showedBeginning = position - position * scale;

            // Tile window from 11 tiles before the car's view origin to 24 tiles past a screen's
            // worth. The window is kept wide so rotation does not reveal gaps; tiles off screen
            // are culled below.
            Point start = new Point((int)(moveScreen.X / map.TileWidth) - 11, (int)(moveScreen.Y / map.TileHeight) - 11);
            Point end = new Point(start.X + width / map.TileWidth + 24, start.Y + height / map.TileHeight + 24);
            Vector2 realBeginning = new Vector2((float)start.X * tileSize - moveScreen.X, (float)start.Y * tileSize - moveScreen.Y);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            List<Point> overlayTiles = new List<Point>();
            List<Vector2> overlayTilesPoints = new List<Vector2>();

            //vykresleni mapy
            for (int i = start.X; i <= end.X; i++)
            {
                for (int j = start.Y; j <= end.Y; j++)
                {
                    // Indices outside the background grid are skipped, so the window may extend
                    // past the map edges.
                    if (i >= map.BackgroundIDs.GetLength(0) || i < 0)
                        continue;
                    if (j >= map.BackgroundIDs.GetLength(1) || j < 0)
                        continue;

                    Vector2 newPosition = showedBeginning + new Vector2((float)(i - start.X) * tileSize + realBeginning.X, (float)(j - start.Y) * tileSize + realBeginning.Y);
                    //otoceni o uhel
                    Vector2 rotatedPosition = Vector2.Transform(newPosition - centerPosition, Matrix.CreateRotationZ(angle)) + centerPosition;
                    if (rotatedPosition.X < -padding || rotatedPosition.Y < -padding)
                        continue;	//mimo obrazovku (do leva, nahoru)
                    if (rotatedPosition.X > width + padding || rotatedPosition.Y > height + padding)
                        continue;	//mimo obrazovku (do prava, dolu)

                    int tileID = map.BackgroundIDs[i, j];
                    // Tiles with an overlay ID are remembered with their screen position and drawn
                    // after the car, so they appear above it.
                    if (map.OverlayIDs[i, j] != 0)
                    {
                        overlayTiles.Add(new Point(i, j));
                        overlayTilesPoints.Add(rotatedPosition);
                    }

                    Rectangle source = map.Background.ReturnSourceRect(tileID);
                    // Tiles are drawn 2% larger than their cell, so neighbours overlap slightly.
                    // Missions 2 and 6 also drop the first row and column of source pixels and
                    // enlarge the tile by another 5%.
                    Vector2 sc = scale * 1.02f;

                    if (SlXnaApp1_test.Map.MisionNumber == 2 || SlXnaApp1_test.Map.MisionNumber == 6)
                    {
                        source = new Rectangle(source.X + 1, source.Y + 1, source.Width - 1, source.Height - 1);
                        sc *= 1.05f;
                    }

                    spriteBatch.Draw(map.Background.Texture, rotatedPosition, source, Color.White, angle, Vector2.Zero, sc, SpriteEffects.None, 0);
                }
            }

            // With deferred sorting, sprites appear in call order. The stack is: tiles, boosters,
            // flags, canals, warnings, AI cars, pedestrians, player car, overlay tiles, HUD, then
            // the pause dialog on top.
            foreach (Sprite booster in map.Boosters)
            {
                Sprite s = booster;
                DrawSpriteOnPlan(s, s.Texture, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 1);
            }

            foreach (Sprite flag in map.Flags)
            {
                Sprite s = flag;
                DrawSpriteOnPlan(s, s.Texture, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 1);
            }

            foreach (Sprite canal in map.Canals)
            {
                Sprite s = canal;
                DrawSpriteOnPlan(s, s.Texture, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 1);
            }

            foreach (Sprite warning in map.Warnings)
            {
                Sprite s = warning;
                DrawSpriteOnPlan(s, s.Texture, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 1);
            }

            foreach (AICar car in map.AICars)
                DrawCarSpriteOnPlan(car, spriteBatch, ref scale, ref moveScreen, ref showedBeginning);
            foreach (Pedestrian car in map.Pedestrians)
                DrawSpriteOnPlan(car, car.Texture, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 0.7f);

            //vykresleni auta
            spriteBatch.Draw(texture, realPosition, new Rectangle(0, 0, texture.Width, texture.Height), Color.White, 0, Vector2.Zero, carScale * scale.X, SpriteEffects.None, 0);

            for (int i = 0; i < overlayTiles.Count; i++)
            {
                int tileID = map.OverlayIDs[overlayTiles[i].X, overlayTiles[i].Y];
                spriteBatch.Draw(map.Background.Texture, overlayTilesPoints[i],
                    map.Background.ReturnSourceRect(tileID), Color.White, angle, Vector2.Zero, scale, SpriteEffects.None, 0);
            }

            DisplayOverlayLayers(device, spriteBatch);

            //debug layer
            DisplayDebugLayer(device, spriteBatch, ref scale, ref moveScreen, ref showedBeginning, 1);

            // The pause dialog is drawn last in the same batch. It is hidden once the ride has
            // stopped.
            if (gamePaused && !stopTheGame)
                DisplayPauseDialog(device, spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Dims the whole screen with the black texture at 80% opacity and centres the dialog.
        /// Labels are placed at x 16 + 26 and at each row's top + 20, the same row tops that
        /// TestPauseDialog checks.
        /// </summary>
        private void DisplayPauseDialog(GraphicsDevice device, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(txTopPanel, new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height), Color.White * 0.8f);
            Rectangle selectedModeRect = new Rectangle(device.Viewport.Width / 2 - txPause.Width / 2, device.Viewport.Height / 2 - txPause.Height / 2, txPause.Width, txPause.Height);
            spriteBatch.Draw(txPause, selectedModeRect, Color.White);
            Vector2 gap = new Vector2(26, 20);
            spriteBatch.DrawString(fButton, strButton1, new Vector2(selectedModeRect.X + 16 + gap.X, selectedModeRect.Y + 136 + gap.Y), Color.White);
            spriteBatch.DrawString(fButton, strButton2, new Vector2(selectedModeRect.X + 16 + gap.X, selectedModeRect.Y + 214 + gap.Y), Color.White);
            spriteBatch.DrawString(fButton, strButton3, new Vector2(selectedModeRect.X + 16 + gap.X, selectedModeRect.Y + 293 + gap.Y), Color.White);
        }

        /// <summary>
        /// HUD layer. The pedal shows as pressed while braking, except after the ride has ended,
        /// when braking is forced.
        /// </summary>
        private void DisplayOverlayLayers(GraphicsDevice device, SpriteBatch spriteBatch)
        {
            Texture2D pedal;
            if (map.Car.BrakeOn && !endOfGame)
                pedal = txPedalPressed;
            else
                pedal = txPedal;

            //drawing pedal
            spriteBatch.Draw(pedal, new Rectangle(0, device.Viewport.Height - pedal.Height, pedal.Width, pedal.Height), Color.White);

            //drawing speedometer
            spriteBatch.Draw(txSpeedometer, new Rectangle(device.Viewport.Width - txSpeedometer.Width, device.Viewport.Height - txSpeedometer.Height, txSpeedometer.Width, txSpeedometer.Height), Color.White);

            //drawing compass
            if (map.Flags.Count > 0)
                DrawSprite(spCompass, spriteBatch);
            // This list matches SetCompass, which aims the needle at the finish in these flagless
            // missions.
            if (SlXnaApp1_test.Map.MisionNumber == 2 || SlXnaApp1_test.Map.MisionNumber == 6 || SlXnaApp1_test.Map.MisionNumber == 10 || SlXnaApp1_test.Map.MisionNumber == 11)
                DrawSprite(spCompass, spriteBatch);

            //drawing speedometer
            DrawSprite(spSpeed, spriteBatch);

            //top panel
            spriteBatch.Draw(txTopPanel,
                new Rectangle(0, -122, txTopPanel.Width, txTopPanel.Height), Color.White * 0.5f);

            Color colorText = Color.FromNonPremultiplied(51, 158, 49, 254);

            string s = strTime + " ";
            // TimeSpan.Minutes is only the minutes part (0 to 59), so 61 min 5 s would show as
            // 01:05.000.
            string t = map.RemainingTime.Minutes.ToString("D2") + ":" + map.RemainingTime.Seconds.ToString("D2") + "." + map.RemainingTime.Milliseconds.ToString("D3");

            Vector2 size = fTime.MeasureString(s);
            // Width is reserved using a sample string, so the label stays in place while the
            // digits change. The label sits 12 pixels plus that sample width left of the right
            // edge.
            int timeX = device.Viewport.Width - (int)size.X - 12 - (int)fTime.MeasureString("99:99:999").X;

            spriteBatch.DrawString(fTime, s, new Vector2(timeX, -122 + txTopPanel.Height - 5 - size.Y), Color.White);
            spriteBatch.DrawString(fTime, t, new Vector2(timeX + size.X, -122 + txTopPanel.Height - 5 - size.Y), colorText);

            //finish/objective
            if (map.TotalFlagsCount == 0)//cil
                spriteBatch.Draw(txFinish, new Rectangle(14, 14, txFinish.Width, txFinish.Height), Color.White);
            else //flag
            {
                spriteBatch.Draw(txTopFlag, new Rectangle(14, 14, txTopFlag.Width, txTopFlag.Height), Color.White);
                int fLength = 134;

                //flags
                int flagsCompleted = map.TotalFlagsCount - map.Flags.Count;
                spriteBatch.DrawString(fBigFlag, flagsCompleted.ToString(), new Vector2(fLength - (int)fBigFlag.MeasureString(flagsCompleted.ToString()).X, -122 + txTopPanel.Height - 72), colorText);
                spriteBatch.DrawString(fSmallFlag, "/ " + map.TotalFlagsCount.ToString(), new Vector2(fLength + 5, -122 + txTopPanel.Height - 63), Color.White);

                spriteBatch.DrawString(fSmallFlag, strFlags, new Vector2(fLength + 5, -122 + txTopPanel.Height - 39), Color.White);
            }
        }

        private void DisplayDebugLayer(GraphicsDevice device, SpriteBatch spriteBatch, ref Vector2 scale, ref Vector2 moveView, ref Vector2 beginning, float secondScale)
        {
        }

        /// <summary>
        /// Marks each corner of a rectangle with the debug point. It moves the shared spDebugPoint
        /// and draws it in world space with DrawSpriteOnPlan.
        /// </summary>
        private void DisplayOrientedRectangle(Vector2[] rect, SpriteBatch spriteBatch, ref Vector2 scale, ref Vector2 moveView, ref Vector2 beginning, float secondScale)
        {
            foreach (Vector2 vect in rect)
            {
                spDebugPoint.Position = vect;

                DrawSpriteOnPlan(spDebugPoint, spDebugPoint.Texture,
                    spriteBatch, ref scale, ref moveView, ref beginning, secondScale);
            }
        }

        /// <summary>
        /// Draws a screen-space HUD sprite. The origin AnchorPoint is placed at Position minus
        /// AnchorPoint rotated by s.Rotation; at rotation 0 that is Position - AnchorPoint.
        /// </summary>
        private void DrawSprite(Sprite s, SpriteBatch spriteBatch)
        {
            Vector2 anchor2 = s.Position - s.AnchorPoint;
            Vector2 p2 = Vector2.Transform(anchor2 - s.Position, Matrix.CreateRotationZ(s.Rotation)) + s.Position;

            spriteBatch.Draw(s.Texture, p2, s.Rect, Color.White, s.Rotation, s.AnchorPoint, 1.0f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// World-to-screen transform for one sprite: scale its position plus DrawShift, add the
        /// shift that scales about the car, subtract moveView, then rotate by minus the car
        /// rotation about centerPosition. Its own rotation is applied relative to the car's.
        /// secondScale is 1 for items, 0.7 for pedestrians and carScale for AI cars.
        /// </summary>
        private void DrawSpriteOnPlan(Sprite s, Texture2D Texture, SpriteBatch spriteBatch, ref Vector2 scale, ref Vector2 moveView, ref Vector2 beginning, float secondScale)
        {
            Vector2 p1 = beginning + (s.Position + s.DrawShift) * scale;

            Vector2 p2 = Vector2.Transform(p1 - moveView - centerPosition, Matrix.CreateRotationZ(-map.Car.Rotation)) + centerPosition;
            spriteBatch.Draw(Texture, p2, null, Color.White, -map.Car.Rotation + s.Rotation, s.AnchorPoint, scale * secondScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// AI cars pick their texture per frame and are drawn at the same extra scale as the player
        /// car.
        /// </summary>
        private void DrawCarSpriteOnPlan(AICar s, SpriteBatch spriteBatch, ref Vector2 scale, ref Vector2 moveView, ref Vector2 beginning)
        {
            Texture2D car = s.SelectCarTexture();
            DrawSpriteOnPlan(s, car, spriteBatch, ref scale, ref moveView, ref beginning, carScale);
        }

        //pauza
        private double actualTime = 0;

        /// <summary>
        /// Toggles pause. Pausing pauses the engine loop; resuming calls ContinueGame with the last
        /// total time seen while paused, so the pause is removed from the ride clock.
        /// </summary>
        public void ShowPauseDialog()
        {
            gamePaused = !gamePaused;
            motorPlaying = !gamePaused;

            if (gamePaused)
                sndMotorInstance.Pause();
            else
                ContinueGame(actualTime);
        }

        //ukonceni jizdy
        private int nearestFlagIndex = -1;
        /// <summary>
        /// Cooldown that stops the hit sound from repeating: set to 2 s after a hit and counted
        /// down in Update.
        /// </summary>
        private TimeSpan hitCarTimeout = TimeSpan.Zero;

        private Sprite spDebugPoint = new Sprite();
        private Sprite spYellowRect = new Sprite();

        /// <summary>
        /// Ride finished (won or lost). The car is braking toward a stop before navigation.
        /// </summary>
        private bool endOfGame = false;
        /// <summary>
        /// Set once the result page or main menu is opened; Update then does nothing.
        /// </summary>
        private bool stopTheGame = false;
        private bool gameWon = false;
        private bool playFinish = true;//neprehravat zvuk vicekrat
        /// <summary>
        /// Limits the settings click to one play per visit; ReturnToGame resets it.
        /// </summary>
        private bool soundPlayed = false;
        private bool dontPlayBrake = false;
        private bool gamePaused = false;

        /// <summary>
        /// Called when coming back from the settings page. It re-reads volume and labels, restarts
        /// input, and rebuilds screen positions from the current viewport. The engine restarts only
        /// if sound is on and it was playing before; the pause state is kept.
        /// </summary>
        public void ReturnToGame()
        {
            soundPlayed = false;
            playSounds = LantaTix.Data.StoredData.GetVolumeState();

            Microsoft.Xna.Framework.GamerServices.Guide.IsScreenSaverEnabled = false;
            accInput.StartReading();

            LoadStrings();

            centerPosition = new Vector2(device.Viewport.Width / 2.0f, (device.Viewport.Height / 4.0f) * 3.0f);
            spCompass.Position = new Vector2(device.Viewport.Width - 175, device.Viewport.Height - 17);

            spSpeed.Position = new Vector2(device.Viewport.Width - 71, device.Viewport.Height - 10);

            if (playSounds)
            {
                if (motorPlaying)
                    sndMotorInstance.Play();
            }
        }

        /// <summary>
        /// Collision pass, in this order: boosters, flags, trackpoints and finish on flagless
        /// missions, map tiles, AI cars against each other, the player car against AI cars, then
        /// canals and warnings. Each later test sees the positions corrected by the earlier ones.
        /// </summary>
        private void TestCollisions()
        {
            //kolizni boost nebo canar
            for (int i = 0; i < map.Boosters.Count; i++)
                if (Sprite.IsColliding(map.Boosters[i], map.Car))
                {
                    // RemoveAt(i--) keeps the loop index on the element that moved into the
                    // removed slot.
                    map.Boosters.RemoveAt(i--);
                    if (playSounds)
                        sndBonus.Play();

                    //boost
                    boostTime = TimeSpan.FromSeconds(1.5);
                    afterBoostTime = false;
                    map.Car.SimVehicle.MaxSpeed = 270;
                }

            //kolizni vlajky
            for (int i = 0; i < map.Flags.Count; i++)
                if (Sprite.IsColliding(map.Flags[i], map.Car))
                {
                    // The compass target was just collected, so SetCompass picks a new nearest
                    // flag next frame.
                    if (nearestFlagIndex == i)
                        nearestFlagIndex = -1;

                    map.Flags.RemoveAt(i--);

                    // The last flag ends the ride as won only when Timeout is positive; otherwise
                    // collecting it only removes it.
                    if (map.Flags.Count == 0)
                    {
                        if (map.Timeout > 0)
                        {
                            if (playSounds && playFinish)
                                sndFinish.Play(0.6f, 0f, 0);

                            playFinish = false;
                            endOfGame = true;
                            gameWon = true;
                        }
                    }
                    else
                    {
                        if (playSounds)
                            sndBonus.Play();
                    }
                }

            // On flagless missions every trackpoint must be passed before touching the finish
            // counts as a win.
            if (map.TotalFlagsCount == 0)
            {
                //kolizni body trasy - posledni kruhy na ovalu
                for (int i = 0; i < map.TrackpointItems.Count; i++)
                    if (Sprite.IsColliding(map.TrackpointItems[i], map.Car))
                        map.TrackpointItems.RemoveAt(i--);

                if (map.TrackpointItems.Count == 0)
                    if (Sprite.IsColliding(map.Finish, map.Car))
                    {
                        if (playSounds && playFinish)
                            sndFinish.Play(0.6f, 0f, 0);

                        playFinish = false;
                        endOfGame = true;
                        gameWon = true;
                    }
            }

            //kolizni auta, predmety ze sceny
            TestCarVsTilesCollisions();

            for (int i = 0; i < map.AICars.Count; i++)
                for (int j = i + 1; j < map.AICars.Count; j++)
                    TestAICarsVsAICarCollisions(map.AICars[i], map.AICars[j]);

            for (int i = 0; i < map.AICars.Count; i++)
                TestCarVsAICarsCollisions(map.Car, map.AICars[i]);

            foreach (Sprite s in map.Canals)
                TestCarVsSpriteCollisions(map.Car, s);

            foreach (Sprite s in map.Warnings)
                TestCarVsSpriteCollisions(map.Car, s);
        }

        /// <summary>
        /// Resolves the player car against the collision tile layer. It takes the bounding box of
        /// the car's corners, keeps only the cells whose 32x32 square overlaps the car, and tests
        /// corners and side points against the tile segments. Front hits push back, brake and turn
        /// the car; rear and side hits only push it out. Finally the physics body and corners are
        /// synced.
        /// </summary>
        private void TestCarVsTilesCollisions()
        {
            Vector2 min, max;
            CreateAAFromPoints(map.Car.OrientedRectangle, out min, out max);

            // TileWidth is used for both axes, so the grid is treated as square.
            Point minPoint = new Point((int)(min.X / map.Collisions.TileWidth), (int)(min.Y / map.Collisions.TileWidth));
            Point maxPoint = new Point((int)(max.X / map.Collisions.TileWidth), (int)(max.Y / map.Collisions.TileWidth));

            List<Point> testTiles = new List<Point>();

            for (int x = minPoint.X; x <= maxPoint.X; x++)
                for (int y = minPoint.Y; y <= maxPoint.Y; y++)
                    testTiles.Add(new Point(x, y));

            for (int i = 0; i < testTiles.Count; i++)
            {
                Sprite spTmp = new Sprite();
                spTmp.Position = new Vector2(testTiles[i].X * map.Collisions.TileWidth, testTiles[i].Y * map.Collisions.TileWidth);
                spTmp.Size = new Vector2(32, 32);
                spTmp.SetDefaultOrientedRectangle();
                if (!Sprite.IsColliding(map.Car, spTmp))
                    testTiles.RemoveAt(i--);
            }

            testTilesDebug = new List<Point>();

            // Corners 0 and 1 are taken as the front and 3 and 2 as the rear. When RealSpeed is
            // negative they are swapped, so the leading edge is always tested as the front.
            Vector2 front1 = map.Car.OrientedRectangle[0];//predek
            Vector2 front2 = map.Car.OrientedRectangle[1];
            Vector2 back1 = map.Car.OrientedRectangle[3];//zad
            Vector2 back2 = map.Car.OrientedRectangle[2];

            if (map.Car.RealSpeed < 0f)
            {
                front1 = map.Car.OrientedRectangle[2];
                front2 = map.Car.OrientedRectangle[3];
                back1 = map.Car.OrientedRectangle[1];
                back2 = map.Car.OrientedRectangle[0];
            }

            //prava strana auta
            Vector2 p, p1;
            bool leftCol = TestCollisionPoint(front1, testTiles, out p, out p1);
            //leva strana auta
            Vector2 p2, p1to;
            bool rightCol = TestCollisionPoint(front2, testTiles, out p2, out p1to);

            if (leftCol || rightCol)
            {
                // Each colliding corner is projected onto its segment's line; the distance from
                // that point to the corner is the penetration.
                Vector2 leftPointLine = Operations.GetPointOnLine(p, p1, front1);
                Vector2 rightPointLine = Operations.GetPointOnLine(p2, p1to, front2);

                // Midpoint of the 0-2 diagonal, the rectangle centre. Comparing it with last
                // frame's centre gives the direction of travel.
                Vector2 actualPos = (map.Car.OrientedRectangle[0] + map.Car.OrientedRectangle[2]) / 2f;
                Vector2 lastPos = (map.Car.LastOrientedRectangle[0] + map.Car.LastOrientedRectangle[2]) / 2f;
                Vector2 vecDiff = actualPos - lastPos;

                Vector2 resultPos = front1;
                // Turn per unit of speed, about 0.0196 rad. It is negated when the front2 corner
                // is the one used. At Speed 2 the car turns about 0.039 rad, roughly 2.25 degrees.
                float angle = 0.00625f * 3.1415926f;

                // When both front corners hit, only the corner with the larger penetration
                // (distance to its line) is handled.
                if (leftCol && rightCol)
                {
                    //tohle je kratky uhel a hozi auto na jinou stranu (na stranu k jiny pozici)
                    float l1 = Vector2.Distance(front1, leftPointLine);
                    float l2 = Vector2.Distance(front2, rightPointLine);

                    if (l1 > l2)
                        rightCol = false;
                }

                if (rightCol)
                {
                    resultPos = front2;
                    angle *= -1f;
                }

                Vector2 diffVector = front1 - leftPointLine;
                if (rightCol)
                    diffVector = front2 - rightPointLine;

                Vector2 diffVector2 = p - p1;
                if (rightCol)
                    diffVector2 = p2 - p1to;

                Vector2 otherPosVector = actualPos - lastPos;
                diffVector2.Normalize();
                otherPosVector.Normalize();

                // Force is |cos| of the angle between the wall segment and the direction of
                // travel: 1 when moving along the wall and 0 when moving straight into it. The
                // brake amount is twice that.
                float res = Vector2.Dot(diffVector2, otherPosVector);
                float force = Math.Abs(res);

                //brzdeni pri naraziti
                map.Car.SimVehicle.SetBrakes(force * 2.0f);

                //test, jestli je to jen takove mikro-cekani, ktere nemusim resit, neb je jednoduzsi oseknout zpatky
                if (MakeJump(diffVector))
                    map.Car.Position -= diffVector * 1.5f;

                angle *= Math.Abs(map.Car.Speed);
                map.Car.Rotation += angle;
            }

            bool leftRearCol = TestCollisionPoint(back1, testTiles, out p, out p1);
            bool rightRearCol = TestCollisionPoint(back2, testTiles, out p2, out p1to);

            // Rear corners are only pushed out, by 1.01 times their penetration, with no braking
            // or turning.
            if (leftRearCol)
            {
                Vector2 leftPointLine = Operations.GetPointOnLine(p, p1, back1);
                Vector2 diffVector = back1 - leftPointLine;

                if (MakeJump(diffVector))
                    map.Car.Position -= diffVector * 1.01f;
            }

            if (rightRearCol)
            {
                Vector2 rightPointLine = Operations.GetPointOnLine(p2, p1to, back2);
                Vector2 diffVector = back2 - rightPointLine;

                if (MakeJump(diffVector))
                    map.Car.Position -= diffVector * 1.01f;
            }

            //testovani car vs collision objects v casti auta

            List<Vector2> testLinePoints = Operations.ReturnInsideLinePoints(front1, back1, 4);
            testLinePoints.AddRange(Operations.ReturnInsideLinePoints(front2, back2, 4));

            List<Operations.CollisionPoint> collisionPoints = new List<Operations.CollisionPoint>();
            foreach (Vector2 vecTemp in testLinePoints)
            {
                Vector2 tmpVec, tmpVec2;
                bool isCollision = TestCollisionPoint(vecTemp, testTiles, out tmpVec, out tmpVec2);
                if (isCollision)
                {
                    Operations.CollisionPoint cPoint = new Operations.CollisionPoint();
                    cPoint.ColPoint = vecTemp;
                    cPoint.PointOnLine = Operations.GetPointOnLine(tmpVec, tmpVec2, vecTemp);
                    collisionPoints.Add(cPoint);
                }
            }

            // Only one side hit is resolved: the last one after sorting by CollisionPoint's own
            // ordering. The car moves toward the segment line by 1.01 times that offset.
            collisionPoints.Sort();
            if (collisionPoints.Count > 0)
            {
                Operations.CollisionPoint cPoint = collisionPoints[collisionPoints.Count - 1];

                Vector2 diffVector = cPoint.PointOnLine - cPoint.ColPoint;

                if (MakeJump(diffVector))
                    map.Car.Position += diffVector * 1.01f;
            }

            // The physics body is synced after the direct position and rotation edits, and the
            // corners rebuilt, so the later tests this frame see the corrected car.
            map.Car.ActualizeSimVehicle();
            map.Car.SetupOrientedRectangle();
        }

        /// <summary>
        /// Allows a position correction at any penetration when Speed is 1 or below; above that,
        /// only when the offset is shorter than 4. Example: Speed 2 with a 5-unit offset returns
        /// false, so no push is applied.
        /// </summary>
        private bool MakeJump(Vector2 diffVector)
        {
            if (map.Car.Speed > 1)
            {
                if (diffVector.Length() < 4)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Quick reject: the centres must be closer than 0.75 times the sum of each car's corner 0
        /// to corner 3 distance. Otherwise the deepest point found by Operations is split evenly,
        /// each car moving half (times 1.01) in opposite directions.
        /// </summary>
        private void TestAICarsVsAICarCollisions(AICar a, AICar b)
        {
            //there is used simple circles instead of rectangles, to compute more quickly
            if (Vector2.Distance(a.Position, b.Position) >= (Vector2.Distance(a.OrientedRectangle[0], a.OrientedRectangle[3]) + Vector2.Distance(b.OrientedRectangle[0], b.OrientedRectangle[3])) * 0.75f)
                return;

            Nullable<Operations.CollisionPoint> cPoint = Operations.FindTheMostCollidingPoint(a, b);
            if (cPoint.HasValue)
            {
                Operations.CollisionPoint collPoint = cPoint.Value;
                Vector2 diffVector = collPoint.PointOnLine - collPoint.ColPoint;

                a.Position += diffVector / 2f * 1.01f;

                if (a != null)
                    a.ActualizeSimVehicle();

                if (a != null || a != null)
                    a.SetupOrientedRectangle();

                b.Position -= diffVector / 2f * 1.01f;
                if (b != null)
                    b.ActualizeSimVehicle();

                if (b != null || b != null)
                    b.SetupOrientedRectangle();
            }
        }

        /// <summary>
        /// The player car moves one third of the penetration and the AI car two thirds (each times
        /// 1.01). Every contact applies brakes of 0.3; the hit sound needs RealSpeed above 50 and
        /// an expired cooldown, and then starts a new 2 s cooldown.
        /// </summary>
        private void TestCarVsAICarsCollisions(Sprite a, Sprite b)
        {
            //there is used simple circles instead of rectangles, to compute more quickly
            if (Vector2.Distance(a.Position, b.Position) >= (Vector2.Distance(a.OrientedRectangle[0], a.OrientedRectangle[3]) + Vector2.Distance(b.OrientedRectangle[0], b.OrientedRectangle[3])) * 0.75f)
                return;

            Nullable<Operations.CollisionPoint> cPoint = Operations.FindTheMostCollidingPoint(a, b);

            if (cPoint.HasValue)
            {
                Operations.CollisionPoint collPoint = cPoint.Value;
                Vector2 diffVector = collPoint.PointOnLine - collPoint.ColPoint;

                a.Position += diffVector / 3f * 1.01f;

                if (a is CarItem)
                    ((CarItem)a).ActualizeSimVehicle();
                if (a is CarItem || a is AICar)
                    ((CarItem)a).SetupOrientedRectangle();

                b.Position -= diffVector / 3f * 2f * 1.01f;
                if (b is CarItem)
                    ((CarItem)b).ActualizeSimVehicle();
                if (b is CarItem || b is AICar)
                    ((CarItem)b).SetupOrientedRectangle();

                //zvuk naraze a brzdeni pri ni
                if (playSounds)
                    if (map.Car.RealSpeed > 50f && hitCarTimeout == TimeSpan.Zero)
                    {
                        sndHit.Play(0.8f, 0, 0);

                        hitCarTimeout = TimeSpan.FromSeconds(2.0);
                    }

                map.Car.SimVehicle.SetBrakes(0.3f);

                map.Car.ActualizeSimVehicle();
                map.Car.SetupOrientedRectangle();
            }
        }

        /// <summary>
        /// Canals and warnings do not move: the car is pushed out by the full penetration times
        /// 1.01 and then resynced. It uses the same quick distance reject as the car tests.
        /// </summary>
        private void TestCarVsSpriteCollisions(CarItem a, Sprite b)
        {
            //there is used simple circles instead of rectangles, to compute more quickly
            if (Vector2.Distance(a.Position, b.Position) >= (Vector2.Distance(a.OrientedRectangle[0], a.OrientedRectangle[3]) + Vector2.Distance(b.OrientedRectangle[0], b.OrientedRectangle[3])) * 0.75f)
                return;

            Nullable<Operations.CollisionPoint> cPoint = Operations.FindTheMostCollidingPoint(a, b);
            if (cPoint.HasValue)
            {
                Operations.CollisionPoint collPoint = cPoint.Value;
                Vector2 diffVector = collPoint.PointOnLine - collPoint.ColPoint;

                a.Position += (diffVector) * 1.01f;

                if (a != null)
                    a.ActualizeSimVehicle();
                if (a != null || a is AICar)
                    a.SetupOrientedRectangle();
            }
        }

        private List<Point> testTilesDebug;

        /// <summary>
        /// Returns true on the first segment, in any listed in-grid cell holding this point (edges
        /// inclusive), whose right side (with Y reversed) contains the point. That segment's ends
        /// are returned in world units. Example: with TileWidth 32 and CollisionTileSize 64, a
        /// segment end at (64, 32) in a cell starting at (320, 96) becomes (352, 112).
        /// </summary>
        private bool TestCollisionPoint(Vector2 point, List<Point> testTiles, out Vector2 startPoint, out Vector2 endPoint)
        {
            foreach (Point p in testTiles)
            {
                if (p.X < 0 || p.Y < 0 || p.X >= map.CollisionsIDs.GetLength(0) || p.Y >= map.CollisionsIDs.GetLength(1))
                    continue;

                int tileNum = map.CollisionsIDs[p.X, p.Y];

                if (tileNum != 0)
                {
                    // Grid IDs are global. Subtracting FirstGID gives the index into
                    // CollisionTiles, and 0 means no collision tile.
                    tileNum -= map.Collisions.FirstGID;

                    if (SlXnaApp1_test.Map.MisionNumber == 2)//v tile p je furt bug 331, nevim proc
                        if (tileNum == 331)
                            tileNum = 66;

                    CollisionTile cTile = map.CollisionTiles[tileNum];

                    // Tiles without collision data are skipped.
                    if (cTile == null)
                        continue;

                    Vector2 tileBeginning = new Vector2(p.X * map.Collisions.TileWidth, p.Y * map.Collisions.TileWidth);
                    Vector2 tileEnd = tileBeginning + new Vector2(map.Collisions.TileWidth, map.Collisions.TileWidth);

                    if (!(point.X >= tileBeginning.X && point.X <= tileEnd.X && point.Y >= tileBeginning.Y && point.Y <= tileEnd.Y))
                        continue;//vektor je mimo rozsah tile na kterou se dotazuju pro kolizi

                    foreach (CollisionTile.Segment seg in cTile.Segments)
                    {
                        startPoint = (tileBeginning) + seg.StartPoint / map.CollisionTileSize * (float)map.Collisions.TileWidth;
                        endPoint = (tileBeginning) + seg.EndPoint / map.CollisionTileSize * (float)map.Collisions.TileWidth;

                        //is on positive side
                        if (Operations.IsPointOnRightSideYReversed(startPoint, endPoint, point))
                            return true;
                    }
                }
            }

            // When nothing is hit, both outputs are zero; callers only use them after a true
            // result.
            startPoint = Vector2.Zero;
            endPoint = Vector2.Zero;

            return false;
        }

        /// <summary>
        /// Axis-aligned bounding box of the points. Example: (10,5), (20,8) and (15,30) give min
        /// (10,5) and max (20,30). An empty array gives zero for both.
        /// </summary>
        private void CreateAAFromPoints(Vector2[] vectors, out Vector2 min, out Vector2 max)
        {
            if (vectors.Length == 0)
            {
                min = Vector2.Zero;
                max = Vector2.Zero;
                return;
            }

            min = max = vectors[0];
            for (int i = 1; i < vectors.Length; i++)
            {
                min = Vector2.Min(min, vectors[i]);
                max = Vector2.Max(max, vectors[i]);
            }
        }
    }
}
