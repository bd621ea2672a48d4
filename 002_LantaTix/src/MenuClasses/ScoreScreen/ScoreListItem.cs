/*
 * Builds the rows of the score list: one item per mission, pairing that mission's stored best
 * score with a shared localized points label read from the language strings file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Data;
using LantaTix.Data;

namespace LantaTix.MenuClasses.ScoreScreen
{
    public class ScoreListItem
    {
        #region Properties

        public int PointValue { get; set; }
        public string PointValueLabel { get; set; }
        public byte MissionNumber { get; set; }

        #endregion

        #region Methods

        public static List<ScoreListItem> GetMissionListItem()
        {
            XDocument doc;
            doc = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");

            //get label of points for all items
            var pointsLabel =
                (from t in doc.Descendants("string")
                 where t.Attribute("name").Value == "l_mission_points"
                 select t.Value).
                FirstOrDefault();
            
            var missionListItems = new List<ScoreListItem>();
            // Missions are shown numbered 1 to 11, but scores are stored from index 0, so mission
            // 1 reads index 0 and mission 11 reads index 10.
            for (byte i = 1; i <= 11; i++)
            {
                missionListItems.Add(new ScoreListItem { PointValue = StoredData.GetMissionBestScore(i-1), MissionNumber = i, PointValueLabel = pointsLabel });


            }
            return missionListItems;
        }
        

        #endregion
    }
}
