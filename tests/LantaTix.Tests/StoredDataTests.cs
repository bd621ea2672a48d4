/*
 * Checks what StoredData and the app's pages keep in IsolatedStorageSettings.ApplicationSettings,
 * the one static store that every test here reads and clears. The restart test stores values,
 * changes volume and language by taps, closes the phone, drops the cached store and starts a new
 * App on the saved file. The other tests clear the store and check first-run defaults and the
 * culture-based language. They rely on the assembly's disabled parallelization, because the store
 * and CurrentUICulture are global.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using LantaTix.Data;
using LantaTix.MenuClasses.ScoreScreen;
using Microsoft.Phone.Controls;
using StandIn;
using Xunit;
using static LantaTix.Tests.PhoneRun;

namespace LantaTix.Tests
{
    // Settings and scores in the phone's isolated storage: first-run defaults and a restart.
    public class StoredDataTests
    {
        [Fact]
        public void ScoresAndSettingsKeptAcrossRestart()
        {
            Start("language", "en", "selectedMission", 2, "missionReached", 150);
            // Writes the stored values to the file that the new store reads after the restart.
            IsolatedStorageSettings.ApplicationSettings.Save();
            Phone.Frame.Navigate(new Uri("/MissionSuccess.xaml", UriKind.Relative));
            // Navigate only queues the page; this shows MissionSuccess, which has the main-menu
            // button tapped next.
            Phone.ProcessNavigation();
            Phone.Tap("btn_MainMenu");
            Phone.Tap("Btn_Settings");
            // Volume starts on by default, so one tap turns it off, which is checked after the
            // restart.
            Phone.Tap("tog_VlumeOnOff");
            Phone.Tap("grid_Language");
            Phone.Tap("grid_DE");
            Phone.Close();

            // A new process: the store reads its file again, then the phone starts a new App.
            typeof(IsolatedStorageSettings).GetField("applicationSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Phone.Start is called directly, not PhoneRun.Start, because Start would clear the
            // store that the restart must read.
            Microsoft.Xna.Framework.GameTimer.Started.Clear();
            Phone.Start(new App());
            Assert.Equal("Neues Spiel", Find<TextBlock>("Txt_NewGame").Text);
            Phone.Tap("Btn_HallOfFame");
            Assert.Equal(150, Find<ListBox>("lst_Scores").ItemsSource.Cast<ScoreListItem>().ElementAt(2).PointValue);
            Phone.Back();
            Phone.Tap("Btn_Settings");
            Assert.False(Find<ToggleSwitch>("tog_VlumeOnOff").IsChecked);
        }

        [Fact]
        public void DefaultsBeforeAnythingIsStored()
        {
            IsolatedStorageSettings store = IsolatedStorageSettings.ApplicationSettings;
            store.Clear();
            Assert.True(StoredData.GetVolumeState());
            Assert.True(StoredData.GetOrientationState());
            Assert.False(StoredData.GetUnlockState());
            Assert.Equal(8d, StoredData.GetSensitivity());
            Assert.Equal(0, StoredData.GetSelectedMission());
            // The getter writes its default into the store: the key holds 0 even though the store
            // was just cleared.
            Assert.Equal(0, store[global::Data.Constants.SELECTED_MISSION]);
        }

        [Fact]
        public void LanguageFollowsCultureUntilStored()
        {
            IsolatedStorageSettings store = IsolatedStorageSettings.ApplicationSettings;
            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                // de-DE gives de but de-AT gives en, so the language depends on the full culture
                // name and not only its language part.
                foreach (string[] c in new[] { new[] { "cs-CZ", "cs" }, new[] { "de-DE", "de" }, new[] { "de-AT", "en" } })
                {
                    store.Clear();
                    CultureInfo.CurrentUICulture = new CultureInfo(c[0]);
                    Assert.Equal(c[1], StoredData.GetLanguage());
                    Assert.Equal(c[1], store[global::Data.Constants.SETT_LANGUAGE]);
                }
                CultureInfo.CurrentUICulture = new CultureInfo("cs-CZ");
                // The de-AT pass stored en, so cs-CZ now still gives en: a stored language wins
                // over the culture.
                Assert.Equal("en", StoredData.GetLanguage());
            }
            finally
            {
                // Restores the culture for the other tests, since CurrentUICulture is shared.
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
