using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using StandIn;
using Xunit;

// The stand-in phone keeps one app, one screen and one settings store: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LantaTix.Tests
{
    /// <summary>
    /// Starts the app as the stand-in phone does (device, new App(), /MainPage.xaml) and drives it:
    /// taps by name, Back, frames of the XNA timers, touches on the XNA screen.
    /// </summary>
    public static class PhoneRun
    {
        public static readonly TimeSpan Frame = TimeSpan.FromTicks(166667);

        /// <summary>What launchers and MessageBox showed since the last Start.</summary>
        public static readonly List<string> Shown = new List<string>();

        static PhoneRun()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Device.Create();
            Phone.Output = Shown.Add;
        }

        /// <summary>
        /// A fresh start: the previous app's timers and sensors are stopped, the stored settings are
        /// the given ones (key, value pairs), then App starts on its main page.
        /// </summary>
        public static App Start(params object[] settings)
        {
            GameTimer.Started.Clear();
            Accelerometer.Started.Clear();
            Shown.Clear();
            Device.Tilt = new Vector3(0, 0, -1);
            IsolatedStorageSettings store = IsolatedStorageSettings.ApplicationSettings;
            store.Clear();
            for (int i = 0; i < settings.Length; i += 2)
                store[(string)settings[i]] = settings[i + 1];
            App app = new App();
            Phone.Start(app);
            return app;
        }

        public static string CurrentUri
        {
            get { return Phone.Frame.CurrentSource.OriginalString; }
        }

        public static T Page<T>() where T : PhoneApplicationPage
        {
            return Assert.IsType<T>(Phone.CurrentPage);
        }

        public static T Find<T>(string name) where T : class
        {
            return Assert.IsAssignableFrom<T>(Phone.Find(name));
        }

        /// <summary>Runs frames until the condition holds or the game time runs out.</summary>
        public static bool Frames(double seconds, Func<bool> until = null)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (until != null && until())
                    return true;
                Device.Step(Frame);
            }
            return until == null || until();
        }

        /// <summary>A finger on the XNA screen (the brake), or lifted.</summary>
        public static void Touch(TouchLocationState state, Vector2 position)
        {
            typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
                new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) })
                .Invoke(null, new object[] { 1, state, position });
        }

        /// <summary>Reads a private field of one of the game's objects.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }
    }
}
