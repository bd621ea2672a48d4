/*
 * Builds view data for the mission selection screen: the list source, the headline and button
 * texts, and one mission's details. Each piece is read from the strings XML for the current
 * language by matching string elements on their name attribute. Every method catches any exception
 * and returns null instead, so callers get null when the file cannot be loaded or a string element
 * lacks a name attribute.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Linq;

namespace LantaTix.MenuClasses.SelectMission
{
    public static class MissionScreen
    {
        /// <summary>
        /// Returns the same ListBox it was given, with the eleven mission items as its source, or
        /// null on failure.
        /// </summary>
        public static ListBox InitializeList(ListBox lstBox)
        {
            try
            {
                lstBox.ItemsSource = MissionListItem.GetMissionListItem();
                return lstBox;
            }
            catch { return null; }
        }

        public static ScreenInfo InitializeScreen()
        { 
            try{
                XDocument xDoc = XDocument.Load("Resources/Texts/strings_" + global::Data.Constants.Language + ".xml");
                ScreenInfo screenInfo = new ScreenInfo()
                {
                    ButtonContent = (from x in xDoc.Descendants("string")
                                     where x.Attribute("name").Value == "l_mission_select"
                                     select x.Value).FirstOrDefault(),
                    Headline = (from y in xDoc.Descendants("string")
                                where y.Attribute("name").Value == "l_select_mission"
                                select y.Value).FirstOrDefault()
                };
                return screenInfo;
            }
            catch(Exception e){
                return null;
            }
        }

        /// <summary>
        /// Text keys use p directly, while image URIs use p + 1. For p = 3 the title key is
        /// msg_mission_03_title and both images come from Constants for 4.
        /// </summary>
        internal static MissionDetail InitializeDetail(int p)
        {
            try
            {
                string missionNumber = string.Empty;
                // Pads to two digits so the key matches: 3 becomes "03" and 10 stays "10".
                missionNumber = (p >= 10) ? p.ToString() : "0" + p.ToString();
                XDocument xDoc = XDocument.Load("Resources/Texts/strings_" + global::Data.Constants.Language + ".xml");
                MissionDetail mDetail = new MissionDetail()
                {
                    MissionName = (from y in xDoc.Descendants("string")
                                where y.Attribute("name").Value == "msg_mission_" + missionNumber + "_title"
                                select y.Value).FirstOrDefault(),
                    ImageMapPreviewUri = global::Data.Constants.GetImageMapPreviewUri(p + 1),
                    MapDescription = (from z in xDoc.Descendants("string")
                                      where z.Attribute("name").Value == "msg_mission_" + missionNumber + "_description"
                                      select z.Value.Replace("\\n", Environment.NewLine)).FirstOrDefault(),
                    ImageMapTypeUri = global::Data.Constants.GetImageMapTypeUri(p + 1),
                    MapTypeDescription = (from z in xDoc.Descendants("string")
                                          where z.Attribute("name").Value == "msg_mission_" + missionNumber + "_hint"
                                          select z.Value).FirstOrDefault()

                };
                return mDetail;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
