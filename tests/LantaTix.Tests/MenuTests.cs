using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using LantaTix.Data;
using LantaTix.MenuClasses.ScoreScreen;
using Microsoft.Xna.Framework.Audio;
using StandIn;
using Xunit;
using static LantaTix.Tests.PhoneRun;

namespace LantaTix.Tests
{
    // The menu pages as the phone shows them: taps by element name, Back, what the pages show and store.
    public class MenuTests
    {
        static string Text(string name)
        {
            return Find<TextBlock>(name).Text;
        }

        static bool Visible(string name)
        {
            return Phone.Find(name).IsShown;
        }

        static string[] BackStack()
        {
            // OriginalString keeps each entry's URI as it was navigated to, so entries compare as
            // plain relative strings such as "/MainPage.xaml".
            return Phone.Frame.BackStack.Select(e => e.Source.OriginalString).ToArray();
        }

        static void Navigate(string uri)
        {
            // A Silverlight frame's navigation does not complete inside Navigate, so
            // ProcessNavigation is called before anything reads the new page.
            Phone.Frame.Navigate(new Uri(uri, UriKind.Relative));
            Phone.ProcessNavigation();
        }

        // Main menu -> mission select -> car select -> race, then the result page as GameScreen opens it.
        static void Race(string result, params object[] settings)
        {
            Start(settings);
            // The mission select page and the car select page both name their confirm button
            // btn_Select, so these two taps go through both pages.
            Phone.Tap("Btn_NewGame");
            Phone.Tap("btn_Select");
            Phone.Tap("btn_Select");
            // Only the prefix is checked, because the query carries the chosen level and car, and
            // those depend on the settings.
            Assert.StartsWith("/GamePage.xaml?", CurrentUri);
            Navigate(result);
            // Only the main menu is left behind the result page, so the mission and car pages are
            // off the back stack by the time the race starts.
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());
        }

        // The sound effects that XNA's instance pool holds as playing.
        static List<SoundEffect> Playing()
        {
            // The pool type and its _playingInstances and _effect fields are MonoGame internals
            // reached by reflection; if MonoGame renames them, this helper breaks, not the game.
            Type pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
            var playing = (List<SoundEffectInstance>)pool.GetField("_playingInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return playing.Select(i => Field<SoundEffect>(i, "_effect")).ToList();
        }

        [Fact]
        public void StartShowsMainMenuInStoredLanguage()
        {
            Start("language", "de");
            Assert.Equal("/MainPage.xaml", CurrentUri);
            Assert.Equal(new[] { "Neues Spiel", "Ruhmeshalle", "Hilfe", "Einstellungen", "Über das Spiel", "Weitere Spiele" },
                new[] { "Txt_NewGame", "Txt_HallOfFame", "Txt_Help", "Txt_Settings", "Txt_About", "Txt_Other" }.Select(Text));
        }

        [Fact]
        public void MainMenuEntriesOpenTheirPages()
        {
            Start("language", "en");
            // Each entry's page is left with Back, which has to return to the main menu before the
            // next entry is tapped.
            foreach (string[] entry in new[] { new[] { "Btn_NewGame", "/ChooseCar.xaml" }, new[] { "Btn_HallOfFame", "/Score.xaml" },
                new[] { "Btn_Help", "/Help.xaml" }, new[] { "Btn_Settings", "/Settings.xaml" }, new[] { "Btn_About", "/About.xaml" } })
            {
                Phone.Tap(entry[0]);
                Assert.Equal(entry[1], CurrentUri);
                Phone.Back();
                Assert.Equal("/MainPage.xaml", CurrentUri);
            }
            // Btn_Other opens no page; the tap only shows an information message box, and Shown
            // records it.
            Phone.Tap("Btn_Other");
            Assert.Equal("/MainPage.xaml", CurrentUri);
            Assert.Equal(new[] { "MessageBox: Information: Another games and apps are comming soon." }, Shown);
        }

        [Fact]
        public void ClickPlaysOnlyWithSoundOn()
        {
            foreach (bool sound in new[] { true, false })
            {
                Start("volume", sound);
                // Playing is sampled before the tap. Except compares distinct effects, so a sound
                // already playing before the tap is not counted, even if the tap starts it again.
                List<SoundEffect> before = Playing();
                Phone.Tap("Btn_Help");
                Assert.Equal("/Help.xaml", CurrentUri);
                Assert.Equal(sound, Playing().Except(before).Any());
            }
        }

        [Fact]
        public void MissionSelectListsScoresShowsDetailsAndOpensCarSelect()
        {
            Start("language", "en", "missionBest0", 120);
            Phone.Tap("Btn_NewGame");
            Assert.Equal("Choose a mission", Text("txt_missionHeadline"));
            Assert.Equal("Warm-up lap", Text("txt_MapName"));
            Assert.Equal("120", Text("t_1_points"));
            // A scored mission's points are green; a mission without a score gets no brush at all,
            // so its Foreground is null.
            Assert.Equal(Colors.Green, Assert.IsType<SolidColorBrush>(Find<TextBlock>("t_1_points").Foreground).Color);
            Assert.Equal("0", Text("t_2_points"));
            Assert.Null(Find<TextBlock>("t_2_points").Foreground);
            // Tapping an item shows its details and moves the selected marker. i_2 stores mission
            // 1, because items count from 1 and stored missions from 0.
            Phone.Tap("i_2");
            Assert.Equal("City loop", Text("txt_MapName"));
            Assert.Equal("Pass every trackpoint, then cross the finish.", Text("txt_MissionTypeDesc"));
            Assert.True(Visible("i_2_selected") && !Visible("i_1_selected"));
            Assert.Equal(1, StoredData.GetSelectedMission());
            Phone.Tap("btn_Select");
            Assert.Equal("/ChooseRacingCar.xaml", CurrentUri);
        }

        // Item n+1 is locked only when missions n and n-1 both have no score; item 1 never.
        [Fact]
        public void MissionLocksFollowScores()
        {
            Start();
            Phone.Tap("Btn_NewGame");
            // With no scores stored, only item 1 is open.
            Assert.Equal(new[] { 1 }, Enumerable.Range(1, 11).Where(n => !Visible("i_" + n + "_disabled")));
            Start("missionBest0", 100, "missionBest4", 50);
            Phone.Tap("Btn_NewGame");
            // Item k holds mission k-1 and opens when mission k-1 or k-2 has a score. Mission 0's
            // 100 opens items 1 and 2, mission 4's 50 opens items 5 and 6, and items 3, 4 and 7 to
            // 11 stay locked.
            Assert.Equal(new[] { 1, 2, 5, 6 }, Enumerable.Range(1, 11).Where(n => !Visible("i_" + n + "_disabled")));
        }

        [Fact]
        public void UnlockOpensEveryMissionAndOffLocksAgain()
        {
            Start("language", "en", "unlock", true);
            Phone.Tap("Btn_NewGame");
            // With the unlock setting on, no item is locked, whatever the scores; i_11 then stores
            // mission 10, the last of the eleven.
            Assert.DoesNotContain(Enumerable.Range(1, 11), n => Visible("i_" + n + "_disabled"));
            Phone.Tap("i_11");
            Assert.Equal("Final race", Text("txt_MapName"));
            Assert.Equal(10, StoredData.GetSelectedMission());
            Phone.Back();
            Phone.Tap("Btn_Settings");
            Phone.Tap("tog_MapsLockedUnlocked");
            Phone.Back();
            Phone.Tap("Btn_NewGame");
            // Turning the unlock toggle off locks items 2 to 11 again, because no mission has a
            // score.
            Assert.True(Enumerable.Range(2, 10).All(n => Visible("i_" + n + "_disabled")));
            Phone.Tap("i_5");
            // Tapping a locked item leaves the selection at mission 10.
            Assert.Equal(10, StoredData.GetSelectedMission());
        }

        [Fact]
        public void CarSelectShowsCarAndStartsTheChosenRace()
        {
            Start("language", "en", "unlock", true);
            Phone.Tap("Btn_NewGame");
            Phone.Tap("i_3");
            Phone.Tap("btn_Select");
            Assert.Equal("Choose a car", Text("txt_carHeadline"));
            // The car page shows the selected car's values at once, before any car is tapped.
            Assert.Equal("1,4  TSI 132 kW", Text("txt_Motor_Value"));
            Phone.Tap("i_4");
            Assert.Equal(new[] { "2,0 TSI  147 kW", "226 km/h", "7,3s" }, new[] { "txt_Motor_Value", "txt_Speed_Value", "txt_Acc_Value" }.Select(Text));
            Assert.Equal(3, StoredData.GetSelectedCar());
            Phone.Tap("btn_Select");
            // The race URI's level is the stored mission plus one (mission 2 from i_3 gives
            // level=3), and its car is the name of the stored car, here index 3 from i_4.
            Assert.Equal("/GamePage.xaml?level=3&car=octavia", CurrentUri);
        }

        [Fact]
        public void EmptyCarValueHidesItsLabel()
        {
            Start("selectedCar", 2);
            Phone.Tap("Btn_NewGame");
            Phone.Tap("btn_Select");
            // Car index 2 has no speed or acceleration value, so those two labels are hidden while
            // the motor label stays; item i_1 has both values and shows them again.
            Assert.False(Visible("txt_speed") || Visible("txt_Acc"));
            Assert.True(Visible("txt_Motor"));
            Phone.Tap("i_1");
            Assert.True(Visible("txt_speed") && Visible("txt_Acc"));
        }

        [Fact]
        public void MissionSuccessNextAgainAndMenu()
        {
            Race("/MissionSuccess.xaml", "language", "en", "selectedMission", 3, "missionReached", 150);
            Assert.Equal("Mission" + Environment.NewLine + "complete!", Text("txt_Headline"));
            Assert.Equal("150", Text("txt_TotalPointsNew"));
            Phone.Tap("btn_Next");
            Assert.Equal("/ChooseCar.xaml", CurrentUri);
            // Next moves the stored mission from 3 to 4 and opens mission select on it, with only
            // the main menu behind.
            Assert.Equal(4, StoredData.GetSelectedMission());
            Assert.Equal("Market run", Text("txt_MapName"));
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());

            Race("/MissionSuccess.xaml", "selectedMission", 3, "selectedCar", 1, "missionReached", 150);
            Phone.Tap("btn_Again");
            // Again reruns the same race: stored mission 3 and car 1 give level=4 and
            // fabia_montecarlo.
            Assert.Equal("/GamePage.xaml?level=4&car=fabia_montecarlo", CurrentUri);

            Race("/MissionSuccess.xaml", "selectedMission", 3, "missionReached", 150);
            Phone.Tap("btn_MainMenu");
            Assert.Equal("/MainPage.xaml", CurrentUri);
            // Main menu leaves an empty back stack.
            Assert.Empty(BackStack());
        }

        [Fact]
        public void MissionSuccessBestScoreBranches()
        {
            // old best (0 = none), reached: the old panel's texts, the new panel's texts, the best stored after.
            Action<int, int, string, string, int> check = (old, reached, oldText, newText, best) =>
            {
                Start("language", "en", "selectedMission", 2, "missionBest2", old, "missionReached", reached);
                Navigate("/MissionSuccess.xaml");
                // Without an old best (0), the old panel's abstract and points are hidden, and its
                // label is not checked.
                if (oldText == null)
                    Assert.False(Visible("txt_AbstractOld") || Visible("txt_TotalPointsOld"));
                else
                    Assert.Equal(new[] { oldText, "Points", old.ToString() }, new[] { "txt_AbstractOld", "txt_PointLabelOld", "txt_TotalPointsOld" }.Select(Text));
                Assert.Equal(new[] { newText, "Points", reached.ToString() }, new[] { "txt_AbstractNew", "txt_PointLabelNew", "txt_TotalPointsNew" }.Select(Text));
                Assert.Equal(best, StoredData.GetMissionBestScore(2));
            };
            // A higher score replaces the old best and is announced as new; a lower score keeps
            // the old best and its texts change to match.
            check(100, 150, "Previous best score", "New best score!", 150);
            check(200, 150, "Best score", "Your score", 200);
            check(0, 150, null, "New best score!", 150);
            // A tie counts as no improvement: the texts are those of a lower score, and the best
            // stays 150.
            check(150, 150, "Best score", "Your score", 150);
        }

        [Fact]
        public void NextAfterLastMissionOpensScores()
        {
            Start("language", "en", "selectedMission", 10, "missionReached", 90);
            Navigate("/MissionSuccess.xaml");
            Assert.Equal("Congratulations!" + Environment.NewLine + "All missions complete.", Text("txt_Headline"));
            // After the last mission, index 10, the Next button leads to the hall of fame instead,
            // and the stored mission stays 10.
            Assert.Equal("Hall of fame", Find<Button>("btn_Next").Content);
            Phone.Tap("btn_Next");
            Assert.Equal("/Score.xaml", CurrentUri);
            Assert.Equal(10, StoredData.GetSelectedMission());
        }

        [Fact]
        public void MissionFailedRetryChooseMissionAndMenu()
        {
            Race("/MissionFailed.xaml", "language", "en", "selectedMission", 1, "selectedCar", 5);
            Assert.Equal("Mission failed." + Environment.NewLine + "Try it once more!", Text("txt_Abstract"));
            Phone.Tap("btn_TryAgain");
            // Try again reruns the failed race: stored mission 1 and car 5 give level=2 and yeti.
            Assert.Equal("/GamePage.xaml?level=2&car=yeti", CurrentUri);

            Race("/MissionFailed.xaml");
            Phone.Tap("btn_ChooseMission");
            Assert.Equal("/ChooseCar.xaml", CurrentUri);
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());

            Race("/MissionFailed.xaml");
            Phone.Tap("btn_MainScreen");
            Assert.Equal("/MainPage.xaml", CurrentUri);
            Assert.Empty(BackStack());
        }

        [Fact]
        public void HallOfFameListsBestScoresAndSharesTotal()
        {
            Start("language", "en", "missionBest0", 100, "missionBest10", 50);
            Phone.Tap("Btn_HallOfFame");
            // The list has one entry per mission, with 0 where no best is stored, and the total is
            // their sum: 100 + 50 = 150.
            Assert.Equal(new[] { 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 50 },
                Find<ListBox>("lst_Scores").ItemsSource.Cast<ScoreListItem>().Select(i => i.PointValue));
            Assert.Equal("150", Text("txt_TotalPoints"));
            // Tapping grid_fb shares the total through a ShareStatusTask, which Shown records.
            Phone.Tap("grid_fb");
            Assert.Equal(new[] { "ShareStatusTask: I have scored 150 points in the city racing game!" }, Shown);
        }

        [Fact]
        public void HallOfFameHidesSharingAtZero()
        {
            Start();
            Phone.Tap("Btn_HallOfFame");
            Assert.Equal("0", Text("txt_TotalPoints"));
            // With no points, both sharing grids are hidden.
            Assert.False(Visible("grid_merge") || Visible("grid_fb"));
        }

        [Fact]
        public void SettingsStoreEveryChoiceAndSwitchLanguage()
        {
            Start("language", "en");
            Phone.Tap("Btn_Settings");
            Assert.Equal("Landscape", Text("txt_OrientationValue"));
            // Each setting is stored as soon as its control is tapped, not when the page is left.
            Phone.Tap("tog_VlumeOnOff");
            Assert.False(StoredData.GetVolumeState());
            Phone.Tap("grid_Language");
            // Choosing German relabels the settings page at once.
            Phone.Tap("grid_DE");
            Assert.Equal("de", StoredData.GetLanguage());
            Assert.Equal("Ton", Text("txt_Volume"));
            // The slider's value is not stored as it is: setting it to 20 stores 9, and the label
            // shows the stored number.
            Phone.Set("slider_Sensitivity", 20);
            Assert.Equal(9d, StoredData.GetSensitivity());
            Assert.Equal("Lenkempfindlichkeit (9)", Text("txt_Sensitivity"));
            Phone.Tap("tog_Orientation");
            Assert.False(StoredData.GetOrientationState());
            Assert.Equal("Hochformat", Text("txt_OrientationValue"));
            Phone.Tap("tog_MapsLockedUnlocked");
            Assert.True(StoredData.GetUnlockState());
            Phone.Back();
            // Back on the main menu, the texts are in the newly chosen language.
            Assert.Equal("Neues Spiel", Text("Txt_NewGame"));
        }

        [Fact]
        public void HelpShowsItsTextsInTheLanguage()
        {
            Start("language", "de");
            Phone.Tap("Btn_Help");
            Assert.Equal("HILFE", Text("txt_Headline"));
            // Only the intro's opening is checked word for word; the other three help texts need
            // only be non-empty.
            Assert.StartsWith("Fahre elf Missionen", Text("tx_help_intro"));
            Assert.DoesNotContain(new[] { "tx_help_controls", "tx_help_missions", "tx_help_score" }, n => string.IsNullOrEmpty(Text(n)));
        }

        [Fact]
        public void AboutShowsHeadlineAndLaunchesMailAndBrowser()
        {
            Start("language", "en");
            Phone.Tap("Btn_About");
            Assert.StartsWith("A city racing game.", Text("txt_Headline"));
            Phone.Tap("href_email");
            Phone.Tap("href_web");
            // Both links are recorded in Shown as launcher tasks, in the order they were tapped.
            Assert.Equal(new[] { "EmailComposeTask: to info@carmaker.example",
                "WebBrowserTask: http://carmaker.example/info/mobileapps/pages/privacy.aspx" }, Shown);
        }
    }
}
