/*
 * Runs the main menu. It reads the language from stored settings and fills the button captions
 * from MenuScreen. Each button plays a click sound when the stored volume state is on, then
 * navigates to another page or, for "Other", only shows a message. Each time the page loads it
 * refreshes the captions and empties the back stack, so the menu becomes the root page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using System.IO;
using LantaTix.Data;
using Microsoft.Phone.Shell;
using Data;
using LantaTix.MenuClasses;

namespace LantaTix
{
    public partial class MainPage : PhoneApplicationPage
    {

        #region CONSTRUCTORS
        // Constructor
        public MainPage()
        {
            // InitializeComponent creates the named text blocks, so it has to run before
            // InitializeScreen writes to them.
            InitializeComponent();

            InitializeScreen();

        }
        #endregion



        public void InitializeScreen()
        {
            // The language is put into the shared Constants.Language before the menu texts are
            // fetched, and other pages such as About read the same value.
            Constants.Language = StoredData.GetLanguage();

            MenuInfo info = MenuScreen.InitializeScreen();


            // Each caption comes from one field of MenuInfo; the field name Aboud is used as it
            // stands.
            Txt_About.Text = info.Aboud;
            Txt_HallOfFame.Text = info.Hall;
            Txt_Help.Text = info.Help;
            Txt_NewGame.Text = info.Mission;
            Txt_Other.Text = info.Store;
            Txt_Settings.Text = info.Settings;
        }

        private void Btn_NewGame_Click(object sender, RoutedEventArgs e)
        {
            // The click sound plays only when the stored volume state is true, and the wav file is
            // opened and decoded again on every tap.
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                // XNA audio used from a Silverlight page needs FrameworkDispatcher.Update to run
                // before SoundEffect.Play.
                FrameworkDispatcher.Update();
                effect.Play();
            }

            // A new game starts with the car choice page.
            NavigationService.Navigate(new Uri("/ChooseCar.xaml", UriKind.Relative));
        }

        private void Btn_HallOfFame_Click(object sender, RoutedEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            NavigationService.Navigate(new Uri("/Score.xaml", UriKind.Relative));
        }

        private void Btn_Help_Click(object sender, RoutedEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            NavigationService.Navigate(new Uri("/Help.xaml", UriKind.Relative));
        }

        private void Btn_Other_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            // This button plays the sound and shows a message box but navigates nowhere.
            MessageBox.Show("Another games and apps are comming soon.", "Information", MessageBoxButton.OK);
        }

        private void Btn_Settings_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }

        // jakmile se stranka nahraje do pameti, je zavolana tato metoda
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the page is shown, so captions and language are reread
            // each time and pick up stored values changed on other pages.
            if (Txt_About != null)
            {
                InitializeScreen();
            }

            // Removing every back entry leaves the back stack empty, so the hardware back key on
            // the menu leaves the app instead of returning to game or result pages.
            while (this.NavigationService.CanGoBack)
                this.NavigationService.RemoveBackEntry();  
        }

        private void Btn_About_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect effect = SoundEffect.FromStream(stream);
                FrameworkDispatcher.Update();
                effect.Play();
            }
            // Unlike the other buttons, this one navigates through this.NavigationService, which
            // is the same object.
            this.NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
        }
    }
}
