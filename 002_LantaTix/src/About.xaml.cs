/*
 * Shows the About page, taking its headline from a per-language XML string table and opening the
 * phone's email composer or web browser when the links are tapped.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Xml.Linq;
using Data;

namespace LantaTix
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();

            // The file name is built from the shared Constants.Language value, which MainPage sets
            // from stored settings before this page can be reached.
            XDocument doc = XDocument.Load(@"Resources/Texts/strings_" + Constants.Language + ".xml");

            // Takes the first "string" element whose name attribute is "l_about_game";
            // FirstOrDefault yields null when the table has no such entry.
            txt_Headline.Text =
                (from c in doc.Descendants("string")
                 where c.Attribute("name").Value == "l_about_game"
                 select c.Value)
                .FirstOrDefault();
        }

        private void href_email_Click(object sender, RoutedEventArgs e)
        {

            var email = new EmailComposeTask
            {
                To = "info@carmaker.example"

            };
            email.Show();
        }

        private void href_web_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var browserTask = new WebBrowserTask
            {
                URL = "http://carmaker.example/info/mobileapps/pages/privacy.aspx"
            };
            browserTask.Show();
        }
    }
}
