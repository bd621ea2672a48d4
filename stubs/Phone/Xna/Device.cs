// Stand-in for the phone's screen and XNA frame loop: one MonoGame Game owns the window and the
// GraphicsDevice, drives GameTimers and the accelerometer, and runs typed commands in Run.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace StandIn
{
    public static class Device
    {
        private static GraphicsDeviceManager manager;
        private static TimeSpan totalTime = TimeSpan.Zero;

        public static Game Game { get; private set; }
        public static GraphicsDevice GraphicsDevice
        {
            get { return manager?.GraphicsDevice; }
        }
        public static bool SharingMode { get; private set; }

        // The reading the accelerometer reports (flat on the table: 0, 0, -1).
        public static Vector3 Tilt { get; set; } = new Vector3(0, 0, -1);

        public static void Create()
        {
            if (Game != null)
                return;
            Game = new Host();
            Game.IsMouseVisible = true;
            manager = new GraphicsDeviceManager(Game);
            Resize(480, 800);
            TouchPanel.EnableMouseTouchPoint = true;
        }

        private static void Resize(int width, int height)
        {
            manager.PreferredBackBufferWidth = width;
            manager.PreferredBackBufferHeight = height;
            manager.ApplyChanges();
            TouchPanel.DisplayWidth = width;
            TouchPanel.DisplayHeight = height;
        }

        internal static void SetSharingMode(bool enabled)
        {
            SharingMode = enabled;
            if (!enabled)
                return;
            // The back buffer takes the page's orientation: landscape 800x480, portrait 480x800.
            bool landscape = Phone.CurrentPage != null
                && Phone.CurrentPage.Orientation.ToString().StartsWith("Landscape");
            int width = landscape ? 800 : 480;
            int height = landscape ? 480 : 800;
            if (manager.PreferredBackBufferWidth != width || manager.PreferredBackBufferHeight != height)
                Resize(width, height);
        }

        // One frame: the accelerometer reading, the started timers, then pending navigation.
        public static void Step(TimeSpan elapsed)
        {
            Advance(elapsed);
            if (SharingMode)
                DrawTimers();
            Phone.ProcessNavigation();
        }

        private static void Advance(TimeSpan elapsed)
        {
            totalTime += elapsed;
            // Each started accelerometer gets the typed Tilt once per frame, where the phone's
            // sensor reports hardware readings at its own interval.
            foreach (Accelerometer accelerometer in Accelerometer.Started.ToArray())
                accelerometer.Report(Tilt);
            foreach (GameTimer timer in GameTimer.Started.ToArray())
                if (GameTimer.Started.Contains(timer))
                    timer.Advance(totalTime, elapsed);
        }

        private static void DrawTimers()
        {
            foreach (GameTimer timer in GameTimer.Started.ToArray())
                timer.RaiseDraw();
        }

        public static void Run(Application app)
        {
            Create();
            Console.WriteLine(Phone.Describe());
            Thread reader = new Thread(() =>
            {
                string line;
                do
                {
                    line = Console.ReadLine();
                    Host.Commands.Enqueue(line);
                }
                while (line != null);
            });
            reader.IsBackground = true;
            reader.Start();
            Game.Run();
            if (!Phone.IsClosed)
                Phone.Close();
        }

        // The one Game: each update feeds the mouse in as touch, runs one typed command and a Step.
        private class Host : Game
        {
            internal static readonly ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();

            // DesktopGL does not turn the mouse into touch by itself; TouchPanelState.AddEvent
            // (internal) is how its platforms report a touch.
            private static readonly MethodInfo addTouch = typeof(TouchPanelState).GetMethod("AddEvent",
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

            private bool touching = false;
            private TimeSpan waitLeft = TimeSpan.Zero;

            protected override void Update(GameTime gameTime)
            {
                FeedTouch();
                if (waitLeft > TimeSpan.Zero)
                {
                    waitLeft -= gameTime.ElapsedGameTime;
                    if (waitLeft <= TimeSpan.Zero)
                        Console.WriteLine(Phone.Describe());
                }
                else if (Commands.TryDequeue(out string line))
                    Execute(line);
                // Step split in two, so a slow frame catches up with updates and draws once.
                if (!Phone.IsClosed)
                {
                    Advance(gameTime.ElapsedGameTime);
                    Phone.ProcessNavigation();
                }
                if (Phone.IsClosed)
                    Exit();
            }

            protected override void Draw(GameTime gameTime)
            {
                // While sharing mode is off the Silverlight page is printed, not drawn.
                if (SharingMode)
                    DrawTimers();
                else
                    GraphicsDevice.Clear(Color.Black);
            }

            private void FeedTouch()
            {
                MouseState mouse = Mouse.GetState();
                Rectangle screen = new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height);
                // Only the left mouse button stands in for the screen. A press must begin inside
                // the window, but a drag may carry on outside it.
                bool down = mouse.LeftButton == ButtonState.Pressed && (touching || screen.Contains(mouse.X, mouse.Y));
                if (!down && !touching)
                    return;
                TouchLocationState state = !touching ? TouchLocationState.Pressed
                    : down ? TouchLocationState.Moved : TouchLocationState.Released;
                addTouch.Invoke(TouchPanel.GetState(Window),
                    new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
                touching = down;
            }

            private void Execute(string line)
            {
                string[] words = (line ?? "quit").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    return;
                int needed = words[0] == "tilt" ? 4 : words[0] == "set" ? 3 : words[0] == "tap" || words[0] == "wait" ? 2 : 1;
                switch (words.Length < needed ? "" : words[0])
                {
                    case "tap":
                        Phone.Tap(words[1]);
                        break;
                    case "set":
                        Phone.Set(words[1], Number(words[2]));
                        break;
                    case "back":
                        Phone.Back();
                        break;
                    case "tilt":
                        Tilt = new Vector3((float)Number(words[1]), (float)Number(words[2]), (float)Number(words[3]));
                        break;
                    case "wait":
                        waitLeft = TimeSpan.FromSeconds(Number(words[1]));
                        return;
                    case "quit":
                        Phone.Close();
                        return;
                    default:
                        Console.WriteLine("Commands: tap NAME, set NAME VALUE, back, tilt X Y Z, wait SECONDS, quit");
                        return;
                }
                Console.WriteLine(Phone.Describe());
            }

            private static double Number(string text)
            {
                return double.Parse(text, CultureInfo.InvariantCulture);
            }
        }
    }
}
