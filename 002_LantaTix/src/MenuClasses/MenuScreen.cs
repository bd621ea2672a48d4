/*
 * Builds the labels for the main menu from the language-specific strings file chosen by
 * `Constants.Language`. `InitializeScreen` loads every "string" element and copies the text of six
 * named entries into a `MenuInfo`. A key missing from the file leaves its property null. Any
 * exception during loading or lookup makes the whole result null, so callers must check for null.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Data;

namespace LantaTix.MenuClasses
{
    public class MenuScreen
    {
        public static MenuInfo InitializeScreen()
        {
            try
            {
                XDocument xDoc = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");
                // The query is deferred, so each property below enumerates the descendants again.
                var allElements = from el in xDoc.Descendants("string")
                                  select el;
                MenuInfo info = new MenuInfo
                {
                    Mission = allElements.Where(c => c.Attribute("name").Value == "l_dash_play").Select(c => c.Value).FirstOrDefault(),
                    Aboud = allElements.Where(c => c.Attribute("name").Value == "l_dash_about").Select(c => c.Value).FirstOrDefault(),
                    Help = allElements.Where(c => c.Attribute("name").Value == "l_dash_help").Select(c => c.Value).FirstOrDefault(),
                    Store = allElements.Where(c => c.Attribute("name").Value == "l_dash_other").Select(c => c.Value).FirstOrDefault(),
                    Settings = allElements.Where(c => c.Attribute("name").Value == "l_dash_settings").Select(c => c.Value).FirstOrDefault(),
                    Hall = allElements.Where(c => c.Attribute("name").Value == "l_dash_summary").Select(c => c.Value).FirstOrDefault()
                };
                return info;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Plain holder for the six menu labels; each property wraps its own private field and is
    /// filled only through the object initializer in `InitializeScreen`.
    /// </summary>
    public class MenuInfo
    {
        private string mission;
        private string aboud;
        private string help;
        private string hall;
        private string settings;
        private string store;
        public string Mission
        {
            get { return mission; }
            set { mission = value; }
        }
        public string Aboud
        {
            get { return aboud; }
            set { aboud = value; }
        }
        public string Help
        {
            get { return help; }
            set { help = value; }
        }
        public string Hall
        {
            get { return hall; }
            set { hall = value; }
        }
        public string Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        public string Store
        {
            get { return store; }
            set { store = value; }
        }
    }
}
