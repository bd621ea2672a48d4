/*
 * Prepares the car selection screen. It binds the car list to a ListBox, maps a selected row to
 * its detail record, and loads the button and headline texts. Every method catches exceptions and
 * returns null, so callers must check for null.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using LantaTix.MenuClasses.ScoreScreen;
using Data;

namespace LantaTix.MenuClasses.SelectCar
{
    public static class CarScreen
    {
        public static ListBox InitializeList(ListBox lstBox)
        {
            try
            {
                // Returns the same ListBox it was given, so the caller's reference and the
                // returned one are one object.
                lstBox.ItemsSource = CarListItem.GetCarListItem();
                return lstBox;
            }
            catch
            {
                return null;
            }
        }

        internal static CarDetail InitializeDetail(int p)
        {
            try
            {
                // Converts the zero-based list index to the one-based number GetCarDetail takes:
                // selecting the first row (p = 0) requests detail 1.
                return CarDetail.GetCarDetail(p+1);
            }
            catch
            {
                return null;
            }
        }

        public static ScreenInfo InitializeScreen()
        {
            try
            {
                var xmlDocument = XDocument.Load("Resources/Texts/strings_" + Constants.Language + ".xml");

                // Only ButtonContent and Headline are set. The other ScreenInfo members keep their
                // defaults, and a missing key leaves its property null.
                return new ScreenInfo()
                    {
                        ButtonContent =
                            xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_mission_select").Select(c => c.Value).
                            FirstOrDefault(),
                        Headline =
                            xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_select_car").Select(
                                c => c.Value).FirstOrDefault(),
                    };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
