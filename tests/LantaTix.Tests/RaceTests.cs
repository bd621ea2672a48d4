using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using BridaNia;
using BridaNia.Sprites;
using LantaTix.Data;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SlXnaApp1_test;
using StandIn;
using Xunit;
using static LantaTix.Tests.PhoneRun;

namespace LantaTix.Tests
{
    // The race as the phone runs it: started from the menus, driven by frames, tilt, touch and Back.
    public class RaceTests
    {
        // Main menu -> mission select -> car select -> the race of the stored mission and car.
        internal static GameScreen Race(int mission, int car, params object[] settings)
        {
            Start(settings.Concat(new object[] { "selectedMission", mission - 1, "selectedCar", car }).ToArray());
            Phone.Tap("Txt_NewGame");
            Phone.Tap("btn_Select");
            Phone.Tap("btn_Select");
            Assert.Equal("/GamePage.xaml?level=" + mission + "&car=" + global::Data.Constants.GetCarNameByNumber(car), CurrentUri);
            return Field<GameScreen>(Page<GamePage>(), "gameScreen");
        }

        internal static Map MapOf(GameScreen screen)
        {
            return Field<Map>(screen, "map");
        }

        // Time in slow frames of 1/4 s: the timers catch up with 15 updates and draw once (drawing is
        // what costs). Returns the time in 1/60 s frames.
        internal static int Wait(double seconds)
        {
            int frames = (int)Math.Round(seconds * 4) * 15;
            for (int i = 0; i < frames; i += 15)
                Device.Step(TimeSpan.FromTicks(Frame.Ticks * 15));
            return frames;
        }

        static void Brake(TouchLocationState state)
        {
            Touch(state, new Vector2(240, 400));
        }

        static bool Is(GameScreen screen, string flag)
        {
            return Field<bool>(screen, flag);
        }

        // Frames until the race ends (its brake then stops the car), counting them.
        static int DriveToEnd(GameScreen screen, double seconds)
        {
            int frames = 0;
            while (!Is(screen, "endOfGame") && frames < seconds * 60)
            {
                Device.Step(Frame);
                frames++;
            }
            return frames;
        }

        // The stored score is the map's formula applied to the race clock, which counted the frames driven.
        static void AssertScore(GameScreen screen, int frames)
        {
            Map map = MapOf(screen);
            double t = Field<TimeSpan>(screen, "gameTime").TotalSeconds;
            Assert.InRange(t, (frames - 2) / 60.0, frames / 60.0);
            Assert.True(Frames(5, () => CurrentUri == "/MissionSuccess.xaml"));
            double s = t > map.WorstTime ? map.MinScore : map.MaxScore - (map.MaxScore - map.MinScore) * (t - map.BestTime) / (map.WorstTime - map.BestTime);
            Assert.Equal((int)Math.Round(s), StoredData.GetMissionReachedScore());
        }

        // A finger on a row of the pause dialog for one frame. Mouse.GetState reads the pointer and its
        // button from SDL's global mouse state, so that call answers with the finger meanwhile.
        static void Press(GameScreen screen, int row)
        {
            Texture2D dialog = Field<Texture2D>(screen, "txPause");
            Rectangle window = Device.Game.Window.ClientBounds, view = Device.GraphicsDevice.Viewport.Bounds;
            var state = typeof(Game).Assembly.GetType("Sdl+Mouse").GetField("GetGlobalState");
            object original = state.GetValue(null);
            ParameterExpression x = Expression.Parameter(typeof(int).MakeByRefType()), y = Expression.Parameter(typeof(int).MakeByRefType());
            state.SetValue(null, Expression.Lambda(state.FieldType, Expression.Block(
                Expression.Assign(x, Expression.Constant(window.X + (view.Width - dialog.Width) / 2 + 100)),
                Expression.Assign(y, Expression.Constant(window.Y + (view.Height - dialog.Height) / 2 + row)),
                Expression.Convert(Expression.Constant(1), state.FieldType.GetMethod("Invoke").ReturnType)), x, y).Compile());
            try
            {
                Device.Step(Frame);
            }
            finally
            {
                state.SetValue(null, original);
            }
        }

        [Fact]
        public void CheckpointMissionIsWonAtTheLastFlag()
        {
            GameScreen screen = Race(3, 0);
            Map map = MapOf(screen);
            Assert.Equal(10, map.Flags.Count);
            int frames = 0;
            for (; map.Flags.Count > 0; frames++)
            {
                Assert.False(Is(screen, "endOfGame"));
                Assert.True(frames < 20 * 60);
                Device.Step(Frame);
            }
            Assert.True(Is(screen, "endOfGame") && Is(screen, "gameWon"));
            AssertScore(screen, frames);
        }

        [Fact]
        public void LapMissionIsWonAtTheFinishOnlyAfterEveryTrackpoint()
        {
            GameScreen screen = Race(1, 2);
            Map map = MapOf(screen);
            Vector2 start = map.Car.Position;
            // Held on the brake (reversing against the bottom wall) past worstTime: the win scores minScore.
            Brake(TouchLocationState.Pressed);
            Device.Step(Frame);
            int frames = 1 + Wait(10.5);
            Brake(TouchLocationState.Released);
            map.Car.Position = map.Finish.Position + map.Finish.Size / 2;
            map.Car.ActualizeSimVehicle();
            frames += DriveToEnd(screen, 0.5);
            Assert.True(Sprite.IsColliding(map.Finish, map.Car));
            Assert.Equal(3, map.TrackpointItems.Count);
            Assert.False(Is(screen, "endOfGame"));

            map.Car.Position = start;
            map.Car.Rotation = 0;
            map.Car.ActualizeSimVehicle();
            frames += DriveToEnd(screen, 20);
            Assert.Empty(map.TrackpointItems);
            Assert.True(Sprite.IsColliding(map.Finish, map.Car) && Is(screen, "gameWon"));
            AssertScore(screen, frames);
            Assert.Equal(map.MinScore, StoredData.GetMissionReachedScore());
        }

        [Fact]
        public void TimeoutOpensMissionFailed()
        {
            GameScreen screen = Race(8, 3);
            Map map = MapOf(screen);
            Brake(TouchLocationState.Pressed);
            Wait(59.5);
            Assert.False(Is(screen, "endOfGame"));
            int frames = DriveToEnd(screen, 2);
            Brake(TouchLocationState.Released);
            Assert.InRange(frames, 1, 59);
            Assert.Equal(TimeSpan.Zero, map.RemainingTime);
            Assert.False(Is(screen, "gameWon"));
            Assert.True(Frames(5, () => CurrentUri == "/MissionFailed.xaml"));
        }

        [Fact]
        public void BackPausesTheClockAndSettingsReturnsToTheSameRace()
        {
            GameScreen screen = Race(2, 4);
            Map map = MapOf(screen);
            GamePage page = Page<GamePage>();
            Wait(0.5);
            Phone.Back();
            TimeSpan left = map.RemainingTime;
            Vector2 at = map.Car.Position;
            Wait(1);
            Assert.Equal(left, map.RemainingTime);
            Assert.Equal(at, map.Car.Position);
            Phone.Back();
            Frames(0.5);
            Assert.Equal((left - TimeSpan.FromSeconds(0.5)).TotalSeconds, map.RemainingTime.TotalSeconds, 2);
            Assert.NotEqual(at, map.Car.Position);

            Phone.Back();
            left = map.RemainingTime;
            Press(screen, 240);
            Assert.Equal("/Settings.xaml", CurrentUri);
            // Away from the race its accelerometer is stopped and its sprite batch released.
            Assert.Empty(Accelerometer.Started);
            Assert.True(Field<SpriteBatch>(page, "spriteBatch").IsDisposed);
            Wait(1);
            Phone.Back();
            Assert.Same(page, Page<GamePage>());
            Assert.Single(Accelerometer.Started);
            Assert.Same(map, MapOf(screen));
            Wait(0.5);
            Assert.Equal(left, map.RemainingTime);
            Press(screen, 160);
            Frames(0.5);
            Assert.Equal((left - TimeSpan.FromSeconds(0.5)).TotalSeconds, map.RemainingTime.TotalSeconds, 2);

            Phone.Back();
            Press(screen, 320);
            Assert.Equal("/MainPage.xaml", CurrentUri);
            Assert.Empty(Accelerometer.Started);
        }

        // Orientation false: portrait, steered by the tilt's X axis negated; true: landscape, by Y.
        // Right side down (X > 0 in portrait, Y < 0 in landscape) turns clockwise.
        [Fact]
        public void OrientationSetsThePageAndTheSteeringAxis()
        {
            foreach (bool landscape in new[] { false, true })
            {
                Map map = MapOf(Race(1, 1, "orientation", landscape));
                Assert.Equal(landscape ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp, Page<GamePage>().Orientation);
                Wait(0.5);
                float r = map.Car.Rotation;
                Device.Tilt = landscape ? new Vector3(0.3f, 0, -0.95f) : new Vector3(0, 0.3f, -0.95f);
                Wait(0.5);
                Assert.Equal(r, map.Car.Rotation);
                Device.Tilt = landscape ? new Vector3(0, -0.3f, -0.95f) : new Vector3(0.3f, 0, -0.95f);
                Frames(0.5);
                Assert.True(map.Car.Rotation - r > 0.05f);
            }
        }

        [Fact]
        public void WholeSensitivityRangeSteersTheSameWayMoreAtHigherSettings()
        {
            float last = 0;
            for (int sensitivity = 0; sensitivity <= 9; sensitivity++)
            {
                Map map = MapOf(Race(1, 0, "orientation", true, "sensitivity", (double)sensitivity));
                Wait(0.5);
                float r = map.Car.Rotation;
                Device.Tilt = new Vector3(0, -0.2f, -0.95f);
                Frames(0.4);
                Assert.True(map.Car.Rotation - r > last * 1.02f);
                last = map.Car.Rotation - r;
            }
        }

        // Game1 needs a Game, window and SDL of its own (disposing a Game quits SDL): the start program
        // runs it in a child process, which must still be running (drawing its blue window) after 2 s.
        [Fact]
        public void Game1Runs()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "PhoneHost.dll BridaNia.Game1")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardError = true
            };
            using (Process game = Process.Start(info))
            {
                bool ended = game.WaitForExit(2000);
                if (!ended)
                    game.Kill();
                Assert.False(ended, ended ? game.StandardError.ReadToEnd() : "");
            }
        }

        // Draws counted between the Updates that close each second. Update runs before the frame's
        // Draw, so the first second shows 59.
        [Fact]
        public void DisplayFramerateShowsTheFramesOfTheLastSecond()
        {
            App app = Start();
            DisplayFramerate fps = new DisplayFramerate(app.Content);
            fps.LoadContent();
            SpriteBatch batch = new SpriteBatch(Device.GraphicsDevice);
            TimeSpan total = TimeSpan.Zero;
            Func<int, int> second = drawEvery =>
            {
                for (int i = 0; i < 60; i++)
                {
                    total += Frame;
                    GameTimerEventArgs e = new GameTimerEventArgs(total, Frame);
                    fps.Update(Device.GraphicsDevice, e);
                    if ((i + 1) % drawEvery == 0)
                        fps.Draw(Device.GraphicsDevice, batch, e);
                }
                return Field<int>(fps, "frameRate");
            };
            Assert.Equal(59, second(1));
            Assert.Equal(60, second(1));
            Assert.Equal(30, second(2));
            Assert.Equal(20, second(3));
        }
    }
}
