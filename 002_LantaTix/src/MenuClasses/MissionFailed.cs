/*
 * Builds the localized texts for the failed-mission screen. It loads the current language's
 * strings file and copies four named entries into a FailedInfo, or returns null if anything
 * throws.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Data;

namespace LantaTix.MenuClasses
{
    public static class MissionFailed
    {
        public static FailedInfo InitializeScreen()
        {
            try
            {
                var xmlDocument = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");
                // Only Abstract turns literal "\n" pairs into line breaks. If its key is missing,
                // FirstOrDefault yields null and Replace throws, so the method returns null.
                // Missing keys for the other three fields just leave those fields null.
                return new FailedInfo()
                {
                    Abstract =
                        xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_mission_failed").Select(
                            c => c.Value).FirstOrDefault().Replace("\\n",Environment.NewLine),
                    ChooseMission =
                        xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_game_selectMission").Select(
                            c => c.Value).FirstOrDefault(),
                    Again =
                        xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_game_retry").Select(
                            c => c.Value).FirstOrDefault(),
                    Menu =
                        xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_game_dasboard").Select(
                            c => c.Value).FirstOrDefault()
                };
            }
            catch (Exception)
            {
                // Callers must check for null: a missing file, unreadable XML or a string element
                // without a name attribute all end here.
                return null;
            }
        }
    }

    /// <summary>
    /// Plain holder for the four failed-screen texts; it has no behaviour of its own.
    /// </summary>
    public class FailedInfo
    {
        public string Abstract { get; set; }
        public string ChooseMission { get; set; }
        public string Again { get; set; }
        public string Menu { get; set; }
    }
}
