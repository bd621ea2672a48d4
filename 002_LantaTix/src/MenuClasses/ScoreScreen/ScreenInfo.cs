/*
 * Plain holder for the score screen's headline, total-score caption, points label and share link,
 * all filled in by the score screen setup.
 */
using Data;

namespace LantaTix.MenuClasses.ScoreScreen
{
    /// <summary>
    /// Score screen info
    /// </summary>
    public class ScreenInfo
    {
        #region Properties

        public string Headline { get; set; }
        public string Abstract { get; set; }
        public string PointLabel { get; set; }
        public string fbUri { get; set; }

        #endregion

        #region Ctors

        public ScreenInfo()
        {
        }

        #endregion
   
    }
}
