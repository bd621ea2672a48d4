/*
 * Builds a ScreenInfo for the settings screen by loading the strings XML file for the current
 * language and copying stored preferences into it. Each label comes from scanning every string
 * element for the first one whose name attribute equals a fixed key, so a missing key yields null
 * rather than an error. The file is loaded again on each call and not kept between calls.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;

using LantaTix.Data;

namespace LantaTix.MenuClasses.SettingsScreen
{
    public static class Settings
    {
        /// <summary>
        /// Runs one separate query over the loaded document per label. A string element without a
        /// name attribute makes Attribute return null and the comparison throw
        /// NullReferenceException.
        /// </summary>
        public static ScreenInfo InitializeScreen()
        {
            // The language value is placed between "strings_" and ".xml" to form the path, and
            // XDocument.Load throws if no such file exists.
            XDocument dictionary = XDocument.Load("Resources/Texts/strings_" + global::Data.Constants.Language + ".xml");
            // StoredData.GetOrientationState is read twice: once to choose between the
            // pref_orientation_portrait and pref_orientation_landscape texts (false picks
            // portrait), and once for OrientState. VolumeValue and VolumeValueLabel are not
            // assigned, so they stay 0 and null.
            return new ScreenInfo()
            {

                Headline = (from setting in dictionary.Descendants("string")
                            where setting.Attribute("name").Value == "pref"
                            select setting.Value).FirstOrDefault(),


                VolumeLabel = (from volume in dictionary.Descendants("string")
                              where volume.Attribute("name").Value == "pref_sound"
                              select volume.Value).FirstOrDefault(),

                VolumeState = StoredData.GetVolumeState(),
                
                LanguageLabel = (from language in dictionary.Descendants("string")
                               where language.Attribute("name").Value == "pref_language"
                               select language.Value).FirstOrDefault(),

                LanguageCZ = (from language in dictionary.Descendants("string")
                             where language.Attribute("name").Value == "pref_language_cs"
                             select language.Value).FirstOrDefault(),

                LanguageDE = (from language in dictionary.Descendants("string")
                                  where language.Attribute("name").Value == "pref_language_de"
                                  select language.Value).FirstOrDefault(),

                LanguageUS = (from language in dictionary.Descendants("string")
                                  where language.Attribute("name").Value == "pref_language_en"
                                  select language.Value).FirstOrDefault(),

                LanguageValue = StoredData.GetLanguage(),

                OrientLabel = (from orientation in dictionary.Descendants("string")
                               where orientation.Attribute("name").Value == "pref_orientation"
                               select orientation.Value).FirstOrDefault(),

                OrientValue = (!StoredData.GetOrientationState()) ? (from orientation in dictionary.Descendants("string")
                                                                     where orientation.Attribute("name").Value == "pref_orientation_portrait"
                                                                     select orientation.Value).FirstOrDefault() : (from orientation in dictionary.Descendants("string")
                                                                                                                   where orientation.Attribute("name").Value == "pref_orientation_landscape"
                                                                                                                   select orientation.Value).FirstOrDefault(),

                OrientState = StoredData.GetOrientationState(),
            
                SensLabel = (from shake in dictionary.Descendants("string")
                             where shake.Attribute("name").Value == "pref_sensitivity"
                             select shake.Value).FirstOrDefault(),

                UnlockLabel = (from unlock in dictionary.Descendants("string")
                               where unlock.Attribute("name").Value == "pref_unlock"
                               select unlock.Value).FirstOrDefault(),

                UnlockState = StoredData.GetUnlockState(),            

                SensValue = StoredData.GetSensitivity()
          };
        }
    }
}
