/*
 * Holds the texts and image URIs for one mission's detail view, which
 * MissionScreen.InitializeDetail fills from the language strings file and Constants.
 */
namespace LantaTix.MenuClasses.SelectMission
{
    public class MissionDetail
    {
        public string MissionName
        {
            get;
            set;
        }

        public string ImageMapPreviewUri
        {
            get;
            set;
        }

        public string MapDescription
        {
            get;
            set;
        }

        public string ImageMapTypeUri
        {
            get;
            set;
        }

        public string MapTypeDescription
        {
            get;
            set;
        }
    }
}
