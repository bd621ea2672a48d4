/*
 * Produces the rows of the mission list, eleven items in all. Each item pairs a mission number
 * with its stored best score and a shared points label read from the strings file for the current
 * language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Linq;

namespace LantaTix.MenuClasses.SelectMission
{
    public class MissionListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        int pointValue;

        public int PointValue
        {
            get { return pointValue; }
            set { pointValue = value; }
        }
        string pointValueLabel;

        public string PointValueLabel
        {
            get { return pointValueLabel; }
            set { pointValueLabel = value; }
        }
        byte missionNumber;

        public byte MissionNumber
        {
            get { return missionNumber; }
            set { missionNumber = value; }
        }

        /// <summary>
        /// Mission numbers run from 1 to 11, but best scores are read zero-based, so mission 1
        /// shows GetMissionBestScore(0). The label is null when no l_mission_points string exists.
        /// </summary>
        public static List<MissionListItem> GetMissionListItem()
        {
            XDocument xDoc = XDocument.Load("Resources/Texts/strings_" + global::Data.Constants.Language + ".xml");
            // Throws if any string element has no name attribute. MissionScreen.InitializeList
            // turns that exception into a null result.
            string pointLabel = (from x in xDoc.Descendants("string")
                                     where x.Attribute("name").Value == "l_mission_points"
                                     select x.Value).FirstOrDefault();
            List<MissionListItem> list = new List<MissionListItem>();
            for (byte i = 1; i <= 11; i++)
            {
                list.Add(new MissionListItem()
                {
                    MissionNumber = i,
                    PointValue = (int)Data.StoredData.GetMissionBestScore(i - 1),
                    PointValueLabel = pointLabel
                });
            }
            return list;
        }
    }
}
