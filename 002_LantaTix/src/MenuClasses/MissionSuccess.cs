/*
 * Gathers the localized text and stored scores for the mission-complete screen, and builds the
 * share message for a finished mission. Both methods read the same per-language strings XML file,
 * whose name is built from Constants.Language, and pick entries by their "name" attribute.
 * InitializeScreen loads that file once and packs the texts, together with StoredData scores for
 * the selected mission, into one SuccessInfo. GetFbMessage loads the file again on its own and
 * fills placeholders in one entry, so either method may be called without the other.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using LantaTix.Data;
using Constants = global::Data.Constants;

namespace LantaTix.MenuClasses
{
    public static class MissionSuccess
    {
        /// <summary>
        /// Each lookup takes the first "string" element whose name matches, or null if there is
        /// none. Any exception becomes a null return: a missing file, an element without a name
        /// attribute, or a missing Headline or HeadlineFinish entry, since Replace would run on
        /// null. Callers must therefore handle null. Other missing entries just leave their
        /// property null.
        /// </summary>
        public static SuccessInfo InitializeScreen()
        {
            try
            {
                var xml = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");
                // Literal backslash-n sequences in the two headlines become real line breaks.
                return new SuccessInfo
                {
                    Headline = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_complete" select c.Value).FirstOrDefault().Replace(@"\n", Environment.NewLine),
                    PointValue = StoredData.GetMissionReachedScore(),
                    PointLabel = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_points" select c.Value).FirstOrDefault(),
                    Next = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_game_continue" select c.Value).FirstOrDefault(),
                    Again = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_game_retry" select c.Value).FirstOrDefault(),
                    Menu = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_game_dasboard" select c.Value).FirstOrDefault(),
                    fbUri = Constants.GetFbUri(),
                    AbstractNewHighScore = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_newBestScore" select c.Value).FirstOrDefault(),
                    AbstractNewLowerScore = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_score" select c.Value).FirstOrDefault(),
                    AbstractPreviousHighScore = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_oldBestScore" select c.Value).FirstOrDefault(),
                    AbstractHighScore = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_mission_bestScore" select c.Value).FirstOrDefault(),
                    HighScore = StoredData.GetMissionBestScore(StoredData.GetSelectedMission()),
                    HeadlineFinish = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_game_complete" select c.Value).FirstOrDefault().Replace(@"\n", Environment.NewLine),
                    Score = (from c in xml.Descendants("string") where c.Attribute("name").Value == "l_dash_summary" select c.Value).FirstOrDefault()
                };
            }
            catch (Exception)
            {
                // Returning null here means the caller cannot tell which failure happened.
                return null;
            }
        }

        /// <summary>
        /// No try/catch here, so a missing file or entry throws to the caller. "%2$s" becomes
        /// totalPoints and "%1$s" becomes the zero-based selected mission plus one. For example,
        /// mission index 2 and "1500" give "3" and "1500".
        /// </summary>
        internal static string GetFbMessage(string totalPoints)
        {
            var xml = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");
            return (from c in xml.Descendants("string") where c.Attribute("name").Value == "msg_fb_share_mission" select c.Value).FirstOrDefault().Replace("%2$s", totalPoints).Replace("%1$s", (StoredData.GetSelectedMission() + 1).ToString());
        }
    }
}
