// Stand-in for the phone itself: starts the app on its main page, taps, moves sliders, presses Back,
// closes the app and prints what the current page shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace StandIn
{
    public static class Phone
    {
        // The frame made last, for an app without a RootFrame property.
        private static PhoneApplicationFrame created;

        // Where launchers and MessageBox print what the phone would show.
        public static Action<string> Output { get; set; } = Console.WriteLine;

        public static PhoneApplicationFrame Frame { get; private set; }

        public static PhoneApplicationPage CurrentPage
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        // True after Back on an empty back stack or Close().
        public static bool IsClosed { get; private set; }

        internal static void Created(PhoneApplicationFrame frame)
        {
            created = frame;
        }

        public static void Start(Application app)
        {
            IsClosed = false;
            PropertyInfo root = app.GetType().GetProperty("RootFrame");
            Frame = (root == null ? null : root.GetValue(app) as PhoneApplicationFrame) ?? created;
            foreach (PhoneApplicationService service in app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                service.RaiseLaunching();
            // The first page is always /MainPage.xaml here, while a phone opens the page named as
            // NavigationPage in the default task of WMAppManifest.xml.
            Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            ProcessNavigation();
        }

        public static void ProcessNavigation()
        {
            if (Frame != null && !IsClosed)
                Frame.Complete();
        }

        public static FrameworkElement Find(string name)
        {
            return CurrentPage == null ? null : CurrentPage.FindName(name) as FrameworkElement;
        }

        // Tap bubbles from the element up; the nearest button clicks, the nearest toggle switch flips.
        public static void Tap(string name)
        {
            UIElement element = Shown(name);
            if (element == null)
                return;
            GestureEventArgs e = new GestureEventArgs { OriginalSource = element };
            foreach (UIElement x in Up(element))
                x.RaiseTap(e);
            ButtonBase button = Up(element).OfType<ButtonBase>().FirstOrDefault();
            if (button != null)
                button.RaiseClick();
            ToggleSwitch toggle = Up(element).OfType<ToggleSwitch>().FirstOrDefault();
            if (toggle != null)
                toggle.IsChecked = toggle.IsChecked != true;
            ProcessNavigation();
        }

        public static void Set(string name, double value)
        {
            RangeBase slider = Shown(name) as RangeBase;
            if (slider != null)
                slider.Value = value;
            ProcessNavigation();
        }

        // The hardware Back key: the page may cancel it; with nothing to go back to the app closes.
        public static void Back()
        {
            if (CurrentPage == null || IsClosed)
                return;
            if (!CurrentPage.BackKey())
            {
                if (Frame.BackStack.Count == 0)
                    Close();
                else
                    Frame.GoBack();
            }
            ProcessNavigation();
        }

        public static void Close()
        {
            if (IsClosed)
                return;
            if (Application.Current != null)
                foreach (PhoneApplicationService service in Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                    service.RaiseClosing();
            IsolatedStorageSettings.ApplicationSettings.Save();
            IsClosed = true;
        }

        // The page's URI, then each visible text with the name a tap uses.
        public static string Describe()
        {
            if (IsClosed || CurrentPage == null)
                return "(closed)";
            StringBuilder sb = new StringBuilder(Frame.CurrentSource.OriginalString);
            foreach (UIElement e in CurrentPage.Tree().Where(x => x.IsShown))
            {
                string text = TextOf(e);
                if (!string.IsNullOrEmpty(text))
                    sb.AppendLine().Append("  " + Label(e) + ": " + text.Replace("\r\n", " ").Replace('\n', ' '));
                ListBox list = e as ListBox;
                if (list != null && list.ItemsSource != null)
                {
                    int i = 0;
                    foreach (object item in list.ItemsSource)
                        sb.AppendLine().Append("  " + Label(e) + "[" + i++ + "]: " + ItemText(list, item));
                }
            }
            return sb.ToString();
        }

        private static string TextOf(UIElement e)
        {
            if (e is TextBlock)
                return ((TextBlock)e).Text;
            if (e is ButtonBase && !(((ButtonBase)e).Content is UIElement))
                return ((ButtonBase)e).Content as string;
            if (e is ToggleSwitch)
                return ((ToggleSwitch)e).IsChecked == true ? "On" : "Off";
            if (e is RangeBase)
                return ((RangeBase)e).Value.ToString(CultureInfo.InvariantCulture);
            return null;
        }

        // The item's TextBlocks from the list's template ("{Binding Prop}" reads Prop), or else its
        // properties.
        private static string ItemText(ListBox list, object item)
        {
            if (list.ItemTemplate == null || list.ItemTemplate.Xaml == null)
                return string.Join(" ", item.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(item)));
            return string.Join(" ", list.ItemTemplate.Xaml.Descendants()
                .Where(x => x.Name.LocalName == "TextBlock" && x.Attribute("Text") != null)
                .Select(x => x.Attribute("Text").Value)
                .Select(t => t.StartsWith("{Binding") ? Bound(item, t.Substring(8).Trim(' ', '}').Replace("Path=", "")) : t));
        }

        private static string Bound(object item, string property)
        {
            PropertyInfo p = item.GetType().GetProperty(property);
            return "" + (property.Length == 0 ? item : p == null ? null : p.GetValue(item));
        }

        // The nearest name at or above the element.
        private static string Label(UIElement e)
        {
            return Up(e).OfType<FrameworkElement>().Select(f => f.Name).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? "-";
        }

        private static IEnumerable<UIElement> Up(UIElement e)
        {
            for (UIElement x = e; x != null; x = x.Owner)
                yield return x;
        }

        private static UIElement Shown(string name)
        {
            UIElement element = CurrentPage == null ? null : CurrentPage.FindName(name) as UIElement;
            if (element != null && element.IsShown)
                return element;
            Output("No visible element " + name);
            return null;
        }
    }
}
