using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BridaNia;
using LantaTix.Data;
using Microsoft.Phone.Tasks;
using System.Linq;


namespace LantaTix
{
    public partial class GamePage : PhoneApplicationPage
    {

        #region Fields

        private ContentManager contentManager;
        private GameTimer timer;
        SpriteBatch spriteBatch;

        GameScreen gameScreen;

        #endregion

        #region Ctors

        // Constructor
        public GamePage()
        {
            InitializeComponent();

            // Get the content manager from the application
            contentManager = (Application.Current as App).Content;

            // Create a timer for this page
            timer = new GameTimer();
            // 166666 ticks is about 16.7 ms, so updates run at roughly 60 per second.
            timer.UpdateInterval = TimeSpan.FromTicks(166666);
            timer.Update += OnUpdate;
            timer.Draw += OnDraw;

            // The game screen is created once per page instance, so its loaded content survives
            // navigating away and back.
            gameScreen = new GameScreen(contentManager);

        }
        #endregion

        #region Methods

        // When page is navigated to, set orientation and start the game
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //set orientation by stored state
            if(!StoredData.GetOrientationState())
            {
                // The page orientation follows the stored setting: false gives portrait, true
                // gives landscape-left.
                this.SupportedOrientations =
                SupportedPageOrientation.Portrait;
                this.Orientation = PageOrientation.PortraitUp;
            }
            else
            {
                this.SupportedOrientations =
                SupportedPageOrientation.Landscape;
                this.Orientation = PageOrientation.LandscapeLeft;
            }

            // Set the sharing mode of the graphics device to turn on XNA rendering
            GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            // XNA rendering is enabled here and turned off again in OnNavigatedFrom; the two calls
            // must stay paired.
            device.SetSharingMode(true);

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(device);
            // TryGetValue writes null into the out variable when the key is absent, so these
            // initial values are overwritten either way.
            string levelNo = "9";
            string carName = "fabia_s2000";
            NavigationContext.QueryString.TryGetValue("level", out levelNo);
            NavigationContext.QueryString.TryGetValue("car", out carName);
            
            // Content loads only on the first visit; later visits resume the existing game instead
            // of reloading it.
            if (!gameScreen.ContentLoaded)
                gameScreen.LoadContent(device, Convert.ToInt32(levelNo), carName);
            else
            {
                gameScreen.ReturnToGame();
            }
                      
            // Start the timer
            timer.Start();

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stop the timer
            timer.Stop();
            // The timer is stopped before sharing mode is turned off, so no Update or Draw runs
            // once XNA rendering is disabled.
            GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            // Set the sharing mode of the graphics device to turn off XNA rendering
            device.SetSharingMode(false);
            spriteBatch.Dispose();

            gameScreen.HideScreen();

            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            gameScreen.ShowPauseDialog();
            // Cancelling the event keeps Back from leaving the page; it opens the pause dialog
            // instead.
            e.Cancel = true;
            
        }

        // Allows the page to update the game.
        private void OnUpdate(object sender, GameTimerEventArgs e)
        {
            gameScreen.Update(SharedGraphicsDeviceManager.Current.GraphicsDevice, e);
        }

        // Allows the page to draw itself.
        private void OnDraw(object sender, GameTimerEventArgs e)
        {
            // Each frame is cleared to gray before the game screen draws over it.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Color.Gray);
            gameScreen.Draw(SharedGraphicsDeviceManager.Current.GraphicsDevice,spriteBatch, e);
        }
        #endregion

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //if page has been loaded, remove the previous mission result page from the back stack
            if (NavigationService.CanGoBack)
            {
                // Only the newest back-stack entry is checked; removing a result page prevents
                // Back from returning to it.
                string prevPage = NavigationService.BackStack.First().Source.OriginalString;

                //don't allow to return to pause screen from mission success or fail

                if(prevPage == "/MissionFailed.xaml")
                    NavigationService.RemoveBackEntry();

                if(prevPage == "/MissionSuccess.xaml")
                    NavigationService.RemoveBackEntry();

            }
        }
    }

}
