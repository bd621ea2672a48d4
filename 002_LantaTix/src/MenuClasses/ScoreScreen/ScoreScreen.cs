/*
 * Prepares the score screen: it binds the per-mission score rows to a list box and fills the
 * screen's labels and share text from the strings file chosen by the current language. Each method
 * loads that file anew, so nothing is cached between calls.
 */
using System;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Linq;
using Data;
using LantaTix.Data;

namespace LantaTix.MenuClasses.ScoreScreen
{
    public static class ScoreScreen
    {
        public static ListBox InitializeList(ListBox lstBox)
        {
            // Any failure while building the rows is swallowed and reported as a null return, so
            // callers must check for null before using the list box.
            try
            {
                lstBox.ItemsSource = ScoreListItem.GetMissionListItem();
                return lstBox;
            }
            catch
            {
                return null;
            }
        }

        public static ScreenInfo InitializeScreen()
        {
            XDocument doc;
            doc = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");
            
            var screenInfo = new ScreenInfo
            {
                //title screen
                Headline =
                    (from t in doc.Descendants("string")
                     where t.Attribute("name").Value == "l_dash_summary"
                     select t.Value).
                    FirstOrDefault(),

                //abstract
                Abstract =
                    (from t in doc.Descendants("string")
                     where t.Attribute("name").Value == "l_game_totalScore"
                     select t.Value).
                    FirstOrDefault(),

                //label for points
                PointLabel =
                    (from t in doc.Descendants("string")
                     where t.Attribute("name").Value == "l_mission_points"
                     select t.Value).
                    FirstOrDefault(),

                fbUri = Constants.GetFbUri()
            };
            return screenInfo;
        }

        internal static string GetFbMessage(string totalPoints)
        {
            XDocument doc;
            doc = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");

            // The share template carries a %1$s slot that is replaced by the total; for example a
            // template "Scored %1$s" with "1200" gives "Scored 1200".
            return
                (from t in doc.Descendants("string")
                 where t.Attribute("name").Value == "msg_fb_share_game"
                 select t.Value).
                FirstOrDefault().Replace("%1$s", totalPoints);
        }
    }
}
