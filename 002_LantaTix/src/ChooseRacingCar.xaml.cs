/*
 * Drives the car selection page: at construction it highlights the stored car's tile, shows that
 * car's details and fills the six tile captions. Tile grids inside `items` are named with
 * one-based numbers ("i_1" … "i_6"), while `StoredData` keeps a zero-based car index, so every
 * crossing between the two adds or subtracts one. Tapping a tile plays an optional click, redraws
 * the highlight and detail panel, and stores the new index. The select button then navigates to
 * the game page with the stored mission and car.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using LantaTix.MenuClasses.SelectCar;
using LantaTix.Data;
using System.Windows.Input;
using Microsoft.Xna.Framework;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;

namespace LantaTix
{
    public partial class ChooseRacingCar : PhoneApplicationPage
    {
        public ChooseRacingCar() 
        {
            InitializeComponent();
            ScreenInfo info = CarScreen.InitializeScreen();
            txt_carHeadline.Text = info.Headline;
            btn_Select.Content = info.ButtonContent; 
            (((((items.Children.Where<UIElement>(c => (c as Grid).Name == ("i_" + (StoredData.GetSelectedCar()+1).ToString()))).First()) as Grid).Children.
                Where<UIElement>(cc => (cc as Grid).Name == ("i_" + (StoredData.GetSelectedCar() + 1).ToString()+ "_selected"))).First() as Grid).Visibility=Visibility.Visible;
            ShowDetail((StoredData.GetSelectedCar()+1).ToString());
            LoadItems();
        }

        private void LoadItems()
        { 
            // `car[i]` is read for i from 0 to 5, so the list must hold at least six entries.
            List<CarListItem> car= CarListItem.GetCarListItem();
            for (int i = 0; i < 6;i++)
            {
                // Each tile "i_N" must contain a grid "t_N_text" whose children are all
                // TextBlocks, because the loop below casts every child.
                Grid item = (((items.Children.Where<UIElement>(c => (c as Grid).Name == ("i_" + (i + 1).ToString()))).First() as Grid).Children.
                    Where<UIElement>(cc => (cc as Grid).Name == ("t_" + (i + 1).ToString() + "_text")).First() as Grid);
                foreach (UIElement child in item.Children)
                {
                    TextBlock textBox = (TextBlock)child;
                    if (textBox.Name.Contains("points"))
                    {
                        textBox.Text = car[i].Brand;
                    }
                    if (textBox.Name.Contains("label"))
                    {
                        textBox.Text = car[i].FullName;
                    }
                }
            }
        }
        private void SelectedCarChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void i_2_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState() == true)
            {
                // The click sound is loaded from the stream on every tap;
                // `FrameworkDispatcher.Update` runs before `Play` because XNA audio expects the
                // dispatcher to be pumped.
                Stream stream1 = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect soundClick = SoundEffect.FromStream(stream1);
                FrameworkDispatcher.Update();
                soundClick.Play();
            }
            // The number comes from the tapped grid's own name, so "i_4" gives "4", shows detail 3
            // and stores index 3.
            string number = ((sender as Grid).Name).Replace("i_", "");
            ShowDetail(number);
            StoredData.SetSelectedCar(Int32.Parse(number)-1);
        }
        public void ShowDetail(string number)
        {
            // Highlighting runs first, then the detail is looked up by zero-based index.
            ChangeList(number);
            CarDetail car_item_selected = CarScreen.InitializeDetail(Int32.Parse(number) - 1);
            grig_CarPreviweGrid.Background = new ImageBrush
            {
                ImageSource = new BitmapImage
                    (new Uri(car_item_selected.ImageCarPreviewUri, UriKind.Relative))
            };
            // Both labels are made visible again before the empty checks below, so labels
            // collapsed for an earlier car reappear for a car that has values.
            txt_Acc.Visibility = Visibility.Visible;
            txt_speed.Visibility = Visibility.Visible;
            txt_Acc.Text = car_item_selected.Acc;
            txt_Acc_Value.Text = car_item_selected.AccValue;
            txt_Motor.Text = car_item_selected.Motor;
            txt_Motor_Value.Text = car_item_selected.MotorValue;
            txt_speed.Text = car_item_selected.Speed;
            txt_Speed_Value.Text = car_item_selected.SpeedValue;
            if (car_item_selected.AccValue == string.Empty) txt_Acc.Visibility = Visibility.Collapsed;
            if (car_item_selected.SpeedValue == string.Empty) txt_speed.Visibility = Visibility.Collapsed;
            CarDetailStory.Begin();
        }
        public void ChangeList(string number)
        {
            // Every child of `items` and of each tile is cast to Grid; within the chosen tile "i_"
            // + number, children whose names contain "selected" are shown, and in every other tile
            // they are hidden.
            foreach (Grid child in items.Children)
            {
                if (child.Name != "i_" + number)
                {
                    foreach (Grid childSelected in child.Children)
                    {
                        if (childSelected.Name.Contains("selected"))
                            childSelected.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    foreach (Grid childSelected in child.Children)
                    {
                        if (childSelected.Name.Contains("selected"))
                            childSelected.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void btn_Select_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (StoredData.GetVolumeState() == true)
            {
                Stream stream1 = TitleContainer.OpenStream("Resources/Sounds/click.wav");
                SoundEffect soundClick = SoundEffect.FromStream(stream1);
                FrameworkDispatcher.Update();
                soundClick.Play();
            }
            // Mission and car are stored zero-based: mission 0 and car 2 give "level=1" and the
            // car name that `GetCarNameByNumber` returns for 2.
            NavigationService.Navigate(new Uri("/GamePage.xaml?level=" + (StoredData.GetSelectedMission() + 1).ToString() +
                "&car=" + global::Data.Constants.GetCarNameByNumber((int)StoredData.GetSelectedCar()),
            UriKind.Relative));
        }
    }
}
