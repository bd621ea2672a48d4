/*
 * Plain data holder for one mission-success screen. MissionSuccess.InitializeScreen fills it in a
 * single object initializer. Every property only reads or writes its own backing field, with no
 * checks or conversion. String values can therefore be null when their XML entry was absent, and
 * the ints default to 0 when unset. The class picks no text itself; the screen code decides which
 * labels to show.
 */
using Microsoft.Xna.Framework.Graphics;

namespace LantaTix.MenuClasses
{
    public class SuccessInfo
    {
        private string _headline;
        private string _headlineFinish;
        /// <summary>
        /// The four summary labels (previous best, new best, lower score, best) come from separate
        /// entries and are all kept. Choosing between them is left to the code that compares
        /// PointValue with HighScore.
        /// </summary>
        private string _abstractPrevioushighscore;
        private string _abstractnewhighscore;
        private string _abstractnewlowerscore;
        private string _abstracthighscore;
        /// <summary>
        /// _pointvalue is set from StoredData.GetMissionReachedScore. _highscore is set from the
        /// stored best score of the currently selected mission.
        /// </summary>
        private int _pointvalue;
        private int _highscore;
        private string _pointLabel;
        private string _fblink;
        private string _next;
        private string _score;
        private string _again;
        private string _menu;

        public string Headline
        {
            get { return _headline; }
            set { _headline = value; }
        }
        public string HeadlineFinish
        {
            get { return _headlineFinish; }
            set { _headlineFinish = value; }
        }
        public string AbstractPreviousHighScore
        {
            get { return _abstractPrevioushighscore; }
            set { _abstractPrevioushighscore = value; }
        }
        public string AbstractNewHighScore
        {
            get { return _abstractnewhighscore; }
            set { _abstractnewhighscore = value; }
        }
        public string AbstractNewLowerScore
        {
            get { return _abstractnewlowerscore; }
            set { _abstractnewlowerscore = value; }
        }
        public string AbstractHighScore
        {
            get { return _abstracthighscore; }
            set { _abstracthighscore = value; }
        }
        public int PointValue
        {
            get { return _pointvalue; }
            set { _pointvalue = value; }
        }
        public int HighScore
        {
            get { return _highscore; }
            set { _highscore = value; }
        }
        public string PointLabel
        {
            get { return _pointLabel; }
            set { _pointLabel = value; }
        }
        /// <summary>
        /// Backed by _fblink. It receives Constants.GetFbUri() when the screen data is built.
        /// </summary>
        public string fbUri
        {
            get { return _fblink; }
            set { _fblink = value; }
        }
        public string Next
        {
            get { return _next; }
            set { _next = value; }
        }
        public string Score
        {
            get { return _score; }
            set { _score = value; }
        }
        public string Again
        {
            get { return _again; }
            set { _again = value; }
        }
        public string Menu
        {
            get { return _menu; }
            set { _menu = value; }
        }
    }
}
