/*
 * Fills the help page's text from the help XML file for the current language. Each named TextBlock
 * inside stack_help gets the string keyed by its own name, and the headline is filled from the
 * fixed key l_headnile.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Xml.Linq;
using Data;

namespace LantaTix
{
    public partial class Help : PhoneApplicationPage
    {
        // Constructor
        public Help()
        {
            InitializeComponent();
            var xmlDocument = XDocument.Load("Resources/Texts/help_" + Constants.Language + ".xml");

            foreach( UIElement element in stack_help.Children)
            {
                if(element is TextBlock)
                {
                    // Each TextBlock in stack_help needs a name of at least three characters, or
                    // indexing throws. The key is that name with every occurrence of its first
                    // three characters removed: a block named "txtIntro" reads key "Intro". A
                    // missing key sets Text to null.
                    string name = (element as TextBlock).Name;
                    string remove = (name[0] +""+ name[1] +""+ name[2]).ToString();

                    (element as TextBlock).Text = xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == name.Replace(remove, "")).Select(c => c.Value).FirstOrDefault();
                }
            }

            txt_Headline.Text =
                xmlDocument.Descendants("string").Where(c => c.Attribute("name").Value == "l_headnile").Select(
                    c => c.Value).FirstOrDefault();
        }
    }
}
