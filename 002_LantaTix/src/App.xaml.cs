using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace LantaTix
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// The one and only ContentManager associated with the Game.
        /// </summary>
        public ContentManager Content { get; private set; }

        /// <summary>
        /// The one and only GameTimer, used to drive game execution.
        /// </summary>
        public GameTimer FrameworkDispatcherTimer { get; private set; }

        /// <summary>
        /// Provides an IServiceProvider to all classes which need it.
        /// </summary>
        public AppServiceProvider Services { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();
            
            // Phone-specific initialization
            InitializePhoneApplication();
            
            // Xna-specific initialization
            InitializeXnaApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Only breaks under a debugger; otherwise the navigation failure is ignored.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled here, so without a debugger it still ends the
            // app as usual.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against running twice, since a second call would create a new frame and
            // replace RootFrame.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // Until this handler runs, RootVisual stays unset so the splash screen keeps showing;
            // the handler sets it on the first navigation and then detaches itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Set only after both handlers are attached, so a partly wired frame is never marked
            // as ready.
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion

        /// <summary>
        /// Creates ContentManager and FrameworkDispatcherTimer and hooks the
        /// FrameworkDispatcherTimer's Frame Action to the inner timer class.
        /// </summary>
        private void InitializeXnaApplication()
        {
            // Initialize the IServiceComponent and IServiceProvider.
            Services = new AppServiceProvider();

            // Add the IGraphicsDeviceService to the list of services.
            foreach (object service in ApplicationLifetimeObjects)
                if(service is IGraphicsDeviceService)
                    Services.AddService(typeof(IGraphicsDeviceService), service);
            // Create the ContentManager to use app services
            Content = new ContentManager(Services, "Content");

            // Create the GameTimer used to manage the FrameworkDispatcher.
            FrameworkDispatcherTimer = new GameTimer();
            // XNA audio and other framework services need FrameworkDispatcher.Update to be called
            // regularly when no XNA Game loop is running.
            FrameworkDispatcherTimer.FrameAction += FrameworkDispatcherFrameAction;
            // The timer starts here in the constructor, so the dispatcher is pumped on every frame
            // from launch onward.
            FrameworkDispatcherTimer.Start();
        }

        /// <summary>
        /// Updates the FrameworkDispatcher every frame.  This is needed to update the
        /// position of the phone and other general XNA Game tasks.
        /// </summary>
        private void FrameworkDispatcherFrameAction(object sender, EventArgs e)
        {
            // Without this per-frame call, SoundEffect playback and other XNA dispatcher work
            // would not advance.
            FrameworkDispatcher.Update();
        }
    }
}
