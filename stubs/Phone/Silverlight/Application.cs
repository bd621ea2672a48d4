// Stand-in for Silverlight for Windows Phone's Application and MessageBox, the phone shell's
// PhoneApplicationService and the launchers; what the phone would show goes to StandIn.Phone.Output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Interop;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public SilverlightHost Host { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException
        {
            // The stand-in lets exceptions through to the caller.
            add { }
            remove { }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            StandIn.XamlLoader.Load(component, resourceLocator);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            StandIn.Phone.Output("MessageBox: " + caption + ": " + messageBoxText);
            // Returns OK at once without waiting; on the phone, Show blocks until the user closes
            // the box.
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// This is only stored, and setting it true draws nothing, while on the phone it shows the
        /// frame rate counters over the app.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    // App.xaml creates it; StandIn.Phone raises Launching at start and Closing at close.
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// This is only stored; on the phone, Disabled stops the screen from locking while the user
        /// is idle.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;

        // The stand-in is never sent to the background, so these are never raised.
        public event EventHandler<ActivatedEventArgs> Activated
        {
            add { }
            remove { }
        }

        public event EventHandler<DeactivatedEventArgs> Deactivated
        {
            add { }
            remove { }
        }

        internal void RaiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public void Show()
        {
            StandIn.Phone.Output("EmailComposeTask: to " + To);
        }
    }

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            StandIn.Phone.Output("WebBrowserTask: " + URL);
        }
    }

    public sealed class ShareStatusTask
    {
        public string Status { get; set; }

        public void Show()
        {
            StandIn.Phone.Output("ShareStatusTask: " + Status);
        }
    }
}
