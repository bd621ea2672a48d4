/*
 * Shows the result of a finished mission. It compares the reached score with the stored best for
 * the selected mission, picks the texts for the old and new score, and saves a new best when there
 * was none or it was beaten. The buttons replay the mission, go to the next mission's car choice
 * (or to the score page after mission 10), or return to the menu. A tappable image posts the score
 * through the share task. On load, the game and car-choice pages are removed from the back stack
 * so the back key skips them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Data;
using Microsoft.Phone.Tasks;
using LantaTix.Data;
using LantaTix.MenuClasses;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace LantaTix
{
    public partial class MissionSuccess : PhoneApplicationPage
    {
        public MissionSuccess()
        {
            InitializeComponent();

            // The branch is chosen from the two StoredData values, while the numbers shown come
            // from info.HighScore and info.PointValue.
            SuccessInfo info = MenuClasses.MissionSuccess.InitializeScreen();
            int highScore =  StoredData.GetMissionBestScore(StoredData.GetSelectedMission());
            int currScore = StoredData.GetMissionReachedScore();

            // With a best of 120, a score of 150 lands here: both old and new are shown and 150 is
            // saved. A best of 0 means no earlier result, and the second condition keeps that case
            // out of this branch.
            if ((currScore > highScore) && (highScore != 0))
            {
                this.txt_AbstractOld.Text = info.AbstractPreviousHighScore;
                this.txt_PointLabelOld.Text = info.PointLabel.ToString();
                this.txt_TotalPointsOld.Text = info.HighScore.ToString();

                this.txt_AbstractNew.Text = info.AbstractNewHighScore;
                this.txt_PointLabelNew.Text = info.PointLabel;
                this.txt_TotalPointsNew.Text = info.PointValue.ToString();

                this.txt_Headline.Text = info.Headline;

                // save new high score
                StoredData.SetMissionBestScore(info.PointValue, StoredData.GetSelectedMission());
            }
            else if (currScore < highScore)
            {
                // With a best of 120 and a score of 80, the old best and the lower new score are
                // shown, and nothing is saved.
                this.txt_AbstractOld.Text = info.AbstractHighScore;
                this.txt_PointLabelOld.Text = info.PointLabel.ToString();
                this.txt_TotalPointsOld.Text = info.HighScore.ToString();

                this.txt_AbstractNew.Text = info.AbstractNewLowerScore;
                this.txt_PointLabelNew.Text = info.PointLabel;
                this.txt_TotalPointsNew.Text = info.PointValue.ToString();

                this.txt_Headline.Text = info.Headline;

            }
            else if (highScore == 0)
            {

                // hide old score
                this.txt_AbstractOld.Visibility = Visibility.Collapsed;
                // With no earlier best, the old-score block is hidden and the new text is moved up
                // by its margin to fill the gap.
                this.stact_OldScore.Visibility = Visibility.Collapsed;

                // set margin
                this.txt_AbstractNew.Margin = new Thickness(20, 15, 0, 0);

                // A first result is always saved as the best, whatever its value.
                this.txt_AbstractNew.Text = info.AbstractNewHighScore;
                this.txt_PointLabelNew.Text = info.PointLabel;
                this.txt_TotalPointsNew.Text = info.PointValue.ToString();

                this.txt_Headline.Text = info.Headline;

                // save new high score
                StoredData.SetMissionBestScore(info.PointValue, StoredData.GetSelectedMission());
            }
            else if (currScore == highScore)
            {
                // An equal score gets the same texts as a lower one, and nothing is saved.
                this.txt_AbstractOld.Text = info.AbstractHighScore;
                this.txt_PointLabelOld.Text = info.PointLabel.ToString();
                this.txt_TotalPointsOld.Text = info.HighScore.ToString();

                this.txt_AbstractNew.Text =info.AbstractNewLowerScore;
                this.txt_PointLabelNew.Text = info.PointLabel;
                this.txt_TotalPointsNew.Text = info.PointValue.ToString();

                this.txt_Headline.Text = info.Headline;

                // nothing to do
            }


            // buttons
            this.btn_Again.Content = info.Again;
            // Button captions are set after the branches so the mission-10 check below can
            // overwrite the headline and the Next caption.
            this.btn_Next.Content = info.Next;
            this.btn_MainMenu.Content = info.Menu;

            // Mission 10 is treated as the last: the headline becomes the finish text and Next
            // leads to the score page, matching the same check in btn_Next_Tap.
            if (StoredData.GetSelectedMission() == 10)
            {
                this.txt_Headline.Text = info.HeadlineFinish;
                this.btn_Next.Content = info.Score;

            }
            

            

            ImageBrush brush = new ImageBrush();

            // The share image's path comes from info.fbUri and is resolved relative to the app
            // package.
            BitmapImage bitmap = new BitmapImage(new Uri(info.fbUri, UriKind.Relative));

            brush.ImageSource = bitmap;

            this.grid_fb.Background = brush;

        }

        private void btn_Next_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream click_stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect click_effect = SoundEffect.FromStream(click_stream);
                FrameworkDispatcher.Update();
                click_effect.Play();
            }

            // Only mission 10 skips the increment; any other mission moves the stored selection on
            // by one before the car choice page opens.
            if (StoredData.GetSelectedMission() == 10)
            {
                // navigate to result of the game (hall)
                NavigationService.Navigate(new Uri("/Score.xaml", UriKind.Relative));

            }
            else
            {
                // increase following mission
                StoredData.SetSelectedMission(StoredData.GetSelectedMission() + 1);

                // navigate
                Uri uri = new Uri("/ChooseCar.xaml", UriKind.Relative);
                NavigationService.Navigate(uri);
            }
        }

        private void btn_Again_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream click_stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect click_effect = SoundEffect.FromStream(click_stream);
                FrameworkDispatcher.Update();
                click_effect.Play();
            }

            // navigate

            Uri uri = new Uri("/GamePage.xaml?level=" + (StoredData.GetSelectedMission() + 1).ToString() + "&car=" + Constants.GetCarNameByNumber((int)StoredData.GetSelectedCar()), UriKind.Relative);
            // The level in the query is the selected mission plus one, so selected mission 3 opens
            // "/GamePage.xaml?level=4&car=" followed by the name Constants.GetCarNameByNumber
            // returns for the stored car number.
            NavigationService.Navigate(uri);
        }

        private void btn_MainMenu_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState())
            {
                System.IO.Stream click_stream = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect click_effect = SoundEffect.FromStream(click_stream);
                FrameworkDispatcher.Update();
                click_effect.Play();
            }

            // navigate
            Uri uri = new Uri("/MainPage.xaml", UriKind.Relative);
            // Returning to MainPage clears the whole back stack there.
            NavigationService.Navigate(uri);
        }

        private void grid_fb_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // shadow animation
            this.ShadowStory.Begin();

            // http://create.msdn.com/en-US/education/catalog/sample/social_integration

            // new share status task
            var statusTask = new ShareStatusTask
            {
                Status = LantaTix.MenuClasses.MissionSuccess.GetFbMessage(this.txt_TotalPointsNew.Text)
            };
            // The shared text is built from txt_TotalPointsNew, which every branch in the
            // constructor fills with info.PointValue.
            statusTask.Show();

        }

        // jakmile se stranka nahraje do pameti, je zavolana tato metoda
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the topmost entry is checked at each step, so the entries are removed in stack
            // order: the game page first, then the racing car choice, then the car choice.
            if (NavigationService.CanGoBack)
            {
                string original = NavigationService.BackStack.First().Source.OriginalString;
                
                // GamePage entries carry a query string, so for "/GamePage.xaml?level=4&car=..."
                // only the part before '?' is compared.
                int i = original.IndexOf('?');
                if (i != -1)
                {
                    if (original.Substring(0,i) == "/GamePage.xaml")
                        NavigationService.RemoveBackEntry();
                }

                // After a removal, First() reads the entry that is now on top, so these checks see
                // the pages opened before the game.
                if (NavigationService.BackStack.First().Source.OriginalString == "/ChooseRacingCar.xaml")
                    NavigationService.RemoveBackEntry();

                if (NavigationService.BackStack.First().Source.OriginalString == "/ChooseCar.xaml")
                    NavigationService.RemoveBackEntry();

            }
        }
    }
}
