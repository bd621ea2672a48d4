/*
 * Runs a mission picker page: it highlights the stored mission, greys out locked missions, fills
 * the eleven list tiles with their number, label and points, and shows the chosen mission's map,
 * type and description. Tiles are found by name. Tile i_N holds children i_N_selected,
 * i_N_disabled and t_N_text, and the stored selection is zero-based, so tile i_N is mission N-1. A
 * tile tap goes through ShowDetail, which ignores tiles whose disabled overlay is visible and
 * otherwise calls ChangeList to store the choice and move the highlight.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using LantaTix.Data;
using LantaTix.MenuClasses.SelectMission;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.IO;

namespace LantaTix
{
    public partial class ChooseCar : PhoneApplicationPage
    {
        public ChooseCar()
        {
            InitializeComponent();

            ScreenInfo info = MissionScreen.InitializeScreen();

            txt_missionHeadline.Text = info.Headline;
            btn_Select.Content = info.ButtonContent;

            (items.Children.Where(x => (x as Grid).Name == "i_" + (StoredData.GetSelectedMission() + 1).ToString()).First() as Grid).Children.Where(cc => (cc as Grid).Name == "i_" + (StoredData.GetSelectedMission() + 1).ToString() + "_selected").First().Visibility = Visibility.Visible;

            // Must run before ShowDetail below, because ShowDetail decides whether to act by
            // checking the visibility of the disabled overlays set here.
            DisableListItems();

            // Stored index 0 becomes tile name "1", so the detail pane opens on the saved mission.
            ShowDetail((StoredData.GetSelectedMission() + 1).ToString());
            LoadItems();
            // InitializeList returns the list to use, and the zero-based stored mission is used
            // directly as its SelectedIndex.
            lst_missions = MissionScreen.InitializeList(lst_missions);
            lst_missions.SelectedIndex = StoredData.GetSelectedMission();  
        }

        private void LoadItems()
        {
            List<MissionListItem> missions = MissionListItem.GetMissionListItem();

            // Fills exactly eleven tiles, i_1 to i_11, so the mission list must have at least
            // eleven entries.
            for (int i = 0; i < 11; i++)
            {
                // Inside tile i_N, the text panel t_N_text is found by name, and each of its
                // children is cast to TextBlock.
                Grid item = (items.Children.Where(x => (x as Grid).Name == "i_" + (i + 1)).First() as Grid).Children.Where(cc => (cc as Grid).Name == "t_" + (i + 1) + "_text").First() as Grid;

                foreach (TextBlock block in item.Children)
                {
                    if (block.Name.Contains("number"))
                    {
                        block.Text = missions[i].MissionNumber.ToString();
                    }
                    if (block.Name.Contains("label"))
                    {
                        block.Text = missions[i].PointValueLabel;
                    }
                    if (block.Name.Contains("points"))
                    {
                        block.Text = missions[i].PointValue.ToString();

                        // Only a positive point value turns green, so zero keeps the default
                        // colour.
                        if (missions[i].PointValue > 0)
                            block.Foreground = new SolidColorBrush(Colors.Green);
                    }
                }
            }
        }


        private void SelectedMissionChanged(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void lst_missions_Loaded(object sender, RoutedEventArgs e)
        {

        }


        private void btn_Select_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream s = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect sf = SoundEffect.FromStream(s);
                // XNA audio needs FrameworkDispatcher.Update before playing when it is used
                // outside the XNA game loop.
                FrameworkDispatcher.Update();
                sf.Play();
            }


            this.NavigationService.Navigate(new Uri("/ChooseRacingCar.xaml", UriKind.Relative));

        }

        public void DisableListItems()
        {
            // The 'unlock' setting opens every mission, so nothing is greyed out.
            if (StoredData.GetUnlockState())
                return;

            // Starts at 1, so tile i_1 is never disabled. Index i checks tile i_(i+1), which is
            // mission i.
            for (int i = 1; i <= 10; i++)
            {
                // A tile stays enabled if either its own mission or the one before it has a
                // non-zero best score. For example, i=3 greys out tile i_4 only when missions 3
                // and 2 both score 0.
                if (StoredData.GetMissionBestScore(i) == 0 && StoredData.GetMissionBestScore(i-1)==0)
                {
                    (items.Children.Where(x => (x as Grid).Name == "i_" + (i + 1).ToString()).First() as Grid).Children.Where(cc => (cc as Grid).Name == "i_" + (i + 1).ToString() + "_disabled").First().Visibility = Visibility.Visible;
                }
            }
        }

        public void ChangeList(string number)
        {
            // Byte.Parse only accepts "0" to "255". For example, "7" is stored as mission 6.
            int value = Byte.Parse(number);
            StoredData.SetSelectedMission(value - 1);


            // Each tile and each of its children is cast to Grid. Every child whose name contains
            // "selected" is hidden, except on the matching tile, where it is shown.
            foreach (Grid item in items.Children){
                if (item.Name != "i_" + number)
                {
                    foreach (Grid element in item.Children)
                    {
                        if (element.Name.Contains("selected"))
                            element.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    foreach (Grid element in item.Children)
                    {
                        if (element.Name.Contains("selected"))
                            element.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void i_2_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string name = (sender as Grid).Name;
            // Turns a sender named "i_5" into "5", which is then used both as a tile name and as a
            // one-based number.
            string number = name.Replace("i_", "");

            ShowDetail(number);

            // Tile N plays the click and stores mission N-1 only when mission N-2, the one before
            // it, has a non-zero best score.
            if( (StoredData.GetMissionBestScore(Int32.Parse(number)-2))!=0 ){

                if (StoredData.GetVolumeState())
                {
                    System.IO.Stream s = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                    SoundEffect sf = SoundEffect.FromStream(s);
                    FrameworkDispatcher.Update();
                    sf.Play();
                }

                StoredData.SetSelectedMission(Int32.Parse(number) - 1);
            }
        }

        public void ShowDetail(string number){

            // Acts only when this tile's disabled overlay is not visible, so tapping a locked tile
            // changes nothing.
            if ((items.Children.Where(x => (x as Grid).Name == "i_" + number).First() as Grid).Children.Where(cc => (cc as Grid).Name == "i_" + number + "_disabled").First().Visibility != Visibility.Visible)
            {
                //Select item in list
                ChangeList(number);

                //Obtain detail mission information
                MapPreviweGrid.Opacity = 0;
                // The detail data is looked up by the zero-based mission index.
                MissionDetail info = MissionScreen.InitializeDetail(Int32.Parse(number)-1);

                //Asign data from selected mission detail
                MapPreviweGrid.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri(info.ImageMapPreviewUri, UriKind.Relative)) };
                grid_MapType.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri(info.ImageMapTypeUri, UriKind.Relative)) };

                txt_MapName.Text = info.MissionName;
                txt_DetailInfo.Text = info.MapDescription;
                txt_MissionTypeDesc.Text = info.MapTypeDescription;

                
                // Storyboard1 starts after the preview is hidden and all fields are filled.
                this.Storyboard1.Begin();
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.NavigationService.CanGoBack){
                
                // BackStack.First() is the most recent entry, which is the page this one was
                // reached from.
                string ent = this.NavigationService.BackStack.First().Source.OriginalString;
                
                if(ent=="/MissionFailed.xaml"){
                    // Dropping a mission result page means that pressing back here skips it and
                    // goes to the page before it.
                    this.NavigationService.RemoveBackEntry();
                }
                if(ent=="/MissionSuccess.xaml"){
                    this.NavigationService.RemoveBackEntry();
                }
            }
        }
    }
}
