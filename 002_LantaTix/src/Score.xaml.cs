/*
 * Runs the score page, which totals the points of all listed scores. It hides the merge and share
 * panels when the total is zero and fills its labels from ScoreScreen's localized texts. Tapping
 * the share panel plays an animation and opens the phone's status-sharing dialog with a message
 * built from the total.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using LantaTix.MenuClasses.ScoreScreen;

namespace LantaTix
{
    public partial class Score : PhoneApplicationPage
    {
        public Score()
        {
            InitializeComponent();
            lst_Scores = ScoreScreen.InitializeList(lst_Scores);
            lst_Scores.SelectedIndex = 0;

            // Adds each item's points to whatever integer txt_TotalPoints already holds, so that
            // text must parse. Starting from "0" with items worth 10 and 25 gives "35".
            foreach (ScoreListItem item in lst_Scores.ItemsSource)
            {
                txt_TotalPoints.Text = (int.Parse(txt_TotalPoints.Text) + item.PointValue).ToString();
            }

            // With nothing earned, there is no merge or share option to offer.
            if(int.Parse(txt_TotalPoints.Text) == 0)
            {
                grid_merge.Visibility = Visibility.Collapsed;
                grid_fb.Visibility = Visibility.Collapsed;
            }

            ScreenInfo screenInfo = ScoreScreen.InitializeScreen();
            txt_ScoreHeadline.Text = screenInfo.Headline;
            txt_Abstract.Text = screenInfo.Abstract;
            txt_PointLabel.Text = screenInfo.PointLabel;

            // fbUri is treated as a path relative to the app package.
            grid_fb.Background = new ImageBrush() { ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(screenInfo.fbUri, UriKind.Relative)) };
        }

        private void grid_fb_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShadowStrory.Begin();
            // The total is passed as the text shown on the page, not recomputed from the list.
            ShareStatusTask task = new ShareStatusTask() { Status = ScoreScreen.GetFbMessage(txt_TotalPoints.Text) };
            task.Show();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void PhoneApplicationPage_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
