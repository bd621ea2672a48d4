/*
 * Holds the texts and current values shown on the settings screen. The labels are localized
 * strings from a strings XML file, and the states and values are stored preferences;
 * Settings.InitializeScreen fills both. Each property only wraps its backing field without checks,
 * so any value, including null, is accepted.
 */
namespace LantaTix.MenuClasses.SettingsScreen
{
    public class ScreenInfo
    {
        /// <summary>
        /// Label fields such as this one are null when the strings file has no entry with the
        /// matching name.
        /// </summary>
        private string volumeLabel;
        public string VolumeLabel
        {
            get { return volumeLabel; }
            set { volumeLabel = value; }
        }

        /// <summary>
        /// Filled from StoredData.GetVolumeState when the screen is built.
        /// </summary>
        private bool volumeState;
        public bool VolumeState
        {
            get { return volumeState; }
            set { volumeState = value; }
        }


        /// <summary>
        /// Settings.InitializeScreen does not assign this, so it stays 0 unless something else sets
        /// it.
        /// </summary>
        private int volumeValue;
        public int VolumeValue
        {
            get { return volumeValue; }
            set { volumeValue = value; }
        }


        private string volumeValueLabel;
        public string VolumeValueLabel
        {
            get { return volumeValueLabel; }
            set { volumeValueLabel = value; }
        }


        private string sensLabel;
        public string SensLabel
        {
            get { return sensLabel; }
            set { sensLabel = value; }
        }


        /// <summary>
        /// Read through StoredData.GetSensitivity, and a double, unlike the integer volume value.
        /// </summary>
        private double sensValue;
        public double SensValue
        {
            get { return sensValue; }
            set { sensValue = value; }
        }

        private string unlockLabel;
        public string UnlockLabel
        {
            get { return unlockLabel; }
            set { unlockLabel = value; }
        }

        /// <summary>
        /// Filled from StoredData.GetUnlockState.
        /// </summary>
        private bool unlockState;
        public bool UnlockState
        {
            get { return unlockState; }
            set { unlockState = value; }
        }

        private string orientLabel;
        public string OrientLabel
        {
            get { return orientLabel; }
            set { orientLabel = value; }
        }

        /// <summary>
        /// Localized name of the current orientation: the portrait text when OrientState is false,
        /// the landscape text when it is true.
        /// </summary>
        private string orientValue;
        public string OrientValue
        {
            get { return orientValue; }
            set { orientValue = value; }
        }

        /// <summary>
        /// Same stored flag that picks OrientValue, so both must come from one read to stay
        /// consistent.
        /// </summary>
        private bool orientState;
        public bool OrientState
        {
            get { return orientState; }
            set { orientState = value; }
        }

        private string languageLabel;
        public string LanguageLabel
        {
            get { return languageLabel; }
            set { languageLabel = value; }
        }
        
        /// <summary>
        /// Stored language from StoredData.GetLanguage, while LanguageCZ, LanguageUS and LanguageDE
        /// hold the display texts of the three choices.
        /// </summary>
        private string languageValue;
        public string LanguageValue
        {
            get { return languageValue; }
            set { languageValue = value; }
        }

        private string languageCZ;
        public string LanguageCZ
        {
            get { return languageCZ; }
            set { languageCZ = value; }
        }

        private string languageUS;
        public string LanguageUS
        {
            get { return languageUS; }
            set { languageUS = value; }
        }

        private string languageDE;
        public string LanguageDE
        {
            get { return languageDE; }
            set { languageDE = value; }
        }

        /// <summary>
        /// Screen title, taken from the entry named "pref".
        /// </summary>
        private string headline;
        public string Headline
        {
            get { return headline; }
            set { headline = value; }
        }
    }
}
