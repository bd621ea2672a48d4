/*
 * Code-behind for the page shown after a mission is lost. It fills its text and three buttons from
 * MenuClasses.MissionFailed.InitializeScreen. Each button plays a click sound when the stored
 * volume state is on, then navigates to the main menu, the car choice page or a new game run with
 * the stored mission and car. On load it trims the back stack so that Back skips the game page and
 * the car selection pages.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LantaTix.MenuClasses;
using LantaTix.Data;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Data;

namespace LantaTix
{
    public partial class MissionFailed : PhoneApplicationPage
    {
        public MissionFailed()
        {
            InitializeComponent();
            FailedInfo info = MenuClasses.MissionFailed.InitializeScreen();
            txt_Abstract.Text = info.Abstract;
            btn_ChooseMission.Content = info.ChooseMission;
            btn_MainScreen.Content = info.Menu;
            btn_TryAgain.Content = info.Again;
        }

        /// <summary>
        /// FrameworkDispatcher.Update is called right before Play because XNA audio needs the
        /// dispatcher pumped. The App timer does this every frame, and this call covers the time
        /// until its next tick.
        /// </summary>
        private void btn_MainScreen_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void btn_ChooseMission_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            NavigationService.Navigate(new Uri("/ChooseCar.xaml", UriKind.Relative));
        }

        private void btn_TryAgain_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            // The game URI carries a one-based level and the car's name. A stored selected mission
            // of 0 with car 2 gives level=1 and the name Constants returns for 2.
            NavigationService.Navigate(new Uri("/GamePage.xaml?level=" + (StoredData.GetSelectedMission() + 1).ToString() + "&car=" + Constants.GetCarNameByNumber((int)StoredData.GetSelectedCar()), UriKind.Relative));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Each check reads the newest back entry again, so removals cascade. If the newest
            // entries are GamePage?level=... and then ChooseCar.xaml, both are removed, and Back
            // goes to the page before car choice.
            if (NavigationService.CanGoBack)
            {
                String prev = this.NavigationService.BackStack.First().Source.OriginalString;
                // Game page URIs carry a query string, so only the part before '?' is compared. A
                // URI without '?' is left for the plain checks below.
                int index = prev.IndexOf('?');
                if (index != -1)
                {
                    if (prev.Substring(0, index) == "/GamePage.xaml") NavigationService.RemoveBackEntry();
                }
                if (this.NavigationService.BackStack.First().Source.OriginalString == "/ChooseRacingCar.xaml") NavigationService.RemoveBackEntry();
                if (this.NavigationService.BackStack.First().Source.OriginalString == "/ChooseCar.xaml") NavigationService.RemoveBackEntry();
            }
        }
    }
}
