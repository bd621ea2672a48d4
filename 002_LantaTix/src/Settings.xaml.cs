/*
 * Code-behind for the settings page. It fills every label and control from a ScreenInfo built by
 * the SettingsScreen class, and writes each toggle, slider or language change back through
 * StoredData. Handlers that change text on screen (language, orientation, sensitivity) then call
 * InitializeScreen again, so the page reloads its labels from the stored state. Layout that
 * depends on the chosen language's label lengths is applied afterwards by SetControls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using LantaTix.Data;
using LantaTix.MenuClasses.SettingsScreen;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace LantaTix
{
    public partial class Settings : PhoneApplicationPage
    {
        public Settings()
        {
            InitializeComponent();

            // inicializace promennych nastaveni
            InitializeScreen();
        }

        /// <summary>
        /// Reads a fresh ScreenInfo on each call, so it can be run again after any setting is
        /// stored. The null check skips all assignments while the named controls are not yet bound.
        /// </summary>
        public void InitializeScreen()
        {
            ScreenInfo screenInfo = LantaTix.MenuClasses.SettingsScreen.Settings.InitializeScreen();

            if (txt_Volume != null)
            {
                txt_Volume.Text = screenInfo.VolumeLabel;
                tog_VlumeOnOff.IsChecked = screenInfo.VolumeState;
                txt_Language.Text = screenInfo.LanguageLabel;
                txt_SelectedLanguage.Text = screenInfo.LanguageValue;
                txt_CZ.Text = screenInfo.LanguageCZ;
                txt_EN.Text = screenInfo.LanguageUS;
                txt_DE.Text = screenInfo.LanguageDE;
                slider_Sensitivity.Value = screenInfo.SensValue;
                // Keeps only the first one or two characters of the slider value, so the label
                // shows the integer part without decimals. With the 0..9 range, 7.83 gives "7".
                string temp = double.Parse(slider_Sensitivity.Value.ToString()) < 10 ? slider_Sensitivity.Value.ToString()[0].ToString() : (slider_Sensitivity.Value.ToString()[0].ToString() + slider_Sensitivity.Value.ToString()[1].ToString());
                txt_Sensitivity.Text = screenInfo.SensLabel + " ("+temp+")";
                txt_Orientation.Text = screenInfo.OrientLabel;
                txt_OrientationValue.Text = screenInfo.OrientValue;
                tog_Orientation.IsChecked = screenInfo.OrientState;
                txt_Unlock.Text = screenInfo.UnlockLabel;
                tog_MapsLockedUnlocked.IsChecked = screenInfo.UnlockState;
                
                // Runs last so that sizes and margins match the labels just written.
                SetControls(screenInfo.LanguageValue);
            }
        }

        /// <summary>
        /// Both the row tap and the button tap start the same storyboard, which opens the language
        /// list.
        /// </summary>
        private void Grid_Tap(object sender, GestureEventArgs e)
        {
            ShowLanguagesStory.Begin();
        }

        private void Button_Tap(object sender, GestureEventArgs e)
        {
            ShowLanguagesStory.Begin();
        }

        /// <summary>
        /// The three language handlers share one order of steps. First the list is closed and the
        /// code is persisted. Only then does InitializeScreen reload every label in the new
        /// language, since it reads from StoredData.
        /// </summary>
        private void grid_CZ_Tap(object sender, GestureEventArgs e)
        {
            txt_SelectedLanguage.Text = txt_CZ.Text;
            HideLanguagesStory.Begin();
            StoredData.SetLanguage("cs");
            SetControls("cs");
            InitializeScreen();
        }

        private void grid_EN_Tap(object sender, GestureEventArgs e)
        {
            txt_SelectedLanguage.Text = txt_EN.Text;
            HideLanguagesStory.Begin();
            StoredData.SetLanguage("en");
            SetControls("en");
            InitializeScreen();
        }

        private void grid_DE_Tap(object sender, GestureEventArgs e)
        {
            txt_SelectedLanguage.Text = txt_DE.Text;
            HideLanguagesStory.Begin();
            StoredData.SetLanguage("de");
            SetControls("de");
            InitializeScreen();
        }

        /// <summary>
        /// Only the stored value changes here. Volume and unlock show no extra label, so the screen
        /// is not reloaded.
        /// </summary>
        private void tog_VlumeOnOff_Checked(object sender, RoutedEventArgs e)
        {
            StoredData.SetVolumeState(true);
        }

        private void tog_VlumeOnOff_Unchecked(object sender, RoutedEventArgs e)
        {
            StoredData.SetVolumeState(false);
        }

        private void tog_MapsLockedUnlocked_Checked(object sender, RoutedEventArgs e)
        {
            StoredData.SetUnlockState(true);
        }

        private void tog_MapsLockedUnlocked_Unchecked(object sender, RoutedEventArgs e)
        {
            StoredData.SetUnlockState(false);
        }

        /// <summary>
        /// Reloads the screen so that txt_OrientationValue shows the text for the new state.
        /// </summary>
        private void tog_Orientation_Checked(object sender, RoutedEventArgs e)
        {
            StoredData.SetOrientationState(true);
            InitializeScreen();
        }

        private void tog_Orientation_Unchecked(object sender, RoutedEventArgs e)
        {
            StoredData.SetOrientationState(false);
            InitializeScreen();
        }

        /// <summary>
        /// Sizes the selected-language box and moves the option rows so their left margin plus the
        /// box width stays near 447. For example, cs gives 328 + 120 and en gives 259 + 188. The
        /// CZ, EN and DE rows keep bottom offsets 61 apart. German also gets smaller fonts for the
        /// unlock and orientation labels. Any other code leaves the layout unchanged.
        /// </summary>
        private void SetControls(string lang)
        {
            if (lang == "cs")
            {
                grid_SelectedLang.Width = 328;
                grid_SelectedLang.Margin = new Thickness(20, 16, 0, 0);
                grid_CZ.Margin = new Thickness(120, 0, 33, -37);
                grid_EN.Margin = new Thickness(120, 0, 33, -98);
                grid_DE.Margin = new Thickness(120, 0, 33, -159);
                txt_Unlock.FontSize = 32;
                txt_Orientation.FontSize = 32;
            }
            else if (lang == "en")
            {
                grid_SelectedLang.Width = 259;
                grid_SelectedLang.Margin = new Thickness(20, 16, 0, 0);
                grid_CZ.Margin = new Thickness(188, 0, 33, -37);
                grid_EN.Margin = new Thickness(188, 0, 33, -98);
                grid_DE.Margin = new Thickness(188, 0, 33, -159);
                txt_Unlock.FontSize = 32;
                txt_Orientation.FontSize = 32;
            }
            else if (lang == "de")
            {
                grid_SelectedLang.Width = 285;
                grid_SelectedLang.Margin = new Thickness(20, 16, 0, 0);
                grid_CZ.Margin = new Thickness(161, 0, 33, -37);
                grid_EN.Margin = new Thickness(161, 0, 33, -98);
                grid_DE.Margin = new Thickness(161, 0, 33, -159);
                txt_Unlock.FontSize = 24;
                txt_Orientation.FontSize = 26;
            }
        }

        private void slider_Sensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while the XAML is still loading, before the field is bound.
            // This guard skips storing the value in that case.
            if (txt_Language != null)
            {
                StoredData.SetSensitivity((sender as Slider).Value);
                // Reloads the screen so the sensitivity label shows the new integer part.
                InitializeScreen();
            }
        }

        private void slider_Sensitivity_Tap(object sender, GestureEventArgs e)
        {
        }
    }
}
