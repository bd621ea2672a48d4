/*
 * Carries the mission screen's headline and button text, as filled by
 * MissionScreen.InitializeScreen.
 */
namespace LantaTix.MenuClasses.SelectMission
{
    public class ScreenInfo
    {
        public string Headline
        {
            get;
            set;
        }

        public string ButtonContent
        {
            get;
            set;
        }
    }
}
