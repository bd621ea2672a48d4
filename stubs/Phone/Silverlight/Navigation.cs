// Stand-in for the phone's pages, frame and navigation (Microsoft.Phone.Controls,
// System.Windows.Navigation): a navigation completes when StandIn.Phone.ProcessNavigation runs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        Portrait,
        Landscape,
        PortraitUp,
        LandscapeLeft
    }

    public enum SupportedPageOrientation
    {
        Portrait,
        Landscape,
        PortraitOrLandscape
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; } = PageOrientation.PortraitUp;

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        // The Back key: OnBackKeyPress, then BackKeyPress; true if either cancelled it.
        internal bool BackKey()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnBackKeyPress(e);
            if (BackKeyPress != null)
                BackKeyPress(this, e);
            return e.Cancel;
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        // Page types by the .xaml file name, read from the x:Class of the app's embedded XAML.
        private static readonly Dictionary<string, Type> pageTypes = new Dictionary<string, Type>();

        // Newest first.
        internal readonly List<JournalEntry> BackStack = new List<JournalEntry>();
        private readonly NavigationService service;
        private Uri pending;
        private bool pendingBack;

        public PhoneApplicationFrame()
        {
            service = new NavigationService(this);
            StandIn.Phone.Created(this);
        }

        // The URI the current page was navigated to.
        internal Uri CurrentSource { get; private set; }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool Navigate(Uri source)
        {
            pending = source;
            pendingBack = false;
            return true;
        }

        internal void GoBack()
        {
            // With an empty back stack, this throws ArgumentOutOfRangeException at once; on the
            // phone, GoBack throws InvalidOperationException when CanGoBack is false.
            pending = BackStack[0].Source;
            pendingBack = true;
        }

        // Completes the requested navigation (and any that its handlers request in turn).
        internal void Complete()
        {
            while (pending != null)
            {
                Uri uri = pending;
                bool back = pendingBack;
                pending = null;
                PhoneApplicationPage old = Content as PhoneApplicationPage;
                PhoneApplicationPage page;
                try
                {
                    page = back ? BackStack[0].Page : (PhoneApplicationPage)Activator.CreateInstance(PageType(uri));
                }
                catch (Exception ex)
                {
                    if (NavigationFailed != null)
                        NavigationFailed(this, new NavigationFailedEventArgs(uri, ex));
                    throw;
                }
                NavigationEventArgs args = new NavigationEventArgs(uri, page);
                if (back)
                    BackStack.RemoveAt(0);
                if (old != null)
                {
                    old.NavigatedFrom(args);
                    if (!back)
                        BackStack.Insert(0, new JournalEntry(CurrentSource, old));
                }
                CurrentSource = uri;
                Content = page;
                page.NavigationService = service;
                page.NavigationContext = new NavigationContext(uri);
                page.NavigatedTo(args);
                if (Navigated != null)
                    Navigated(this, args);
                foreach (FrameworkElement e in page.Tree().OfType<FrameworkElement>())
                    e.RaiseLoaded();
            }
        }

        private static Type PageType(Uri uri)
        {
            // Only the file name picks the page, with the query dropped: /Views/Game.xaml?level=2
            // and /Game.xaml both look up Game.xaml, while the phone resolves the whole path
            // within the app.
            string file = Path.GetFileName(uri.OriginalString.Split('?')[0]);
            Type type;
            if (!pageTypes.TryGetValue(file, out type))
            {
                Assembly app = Application.Current.GetType().Assembly;
                using (Stream s = app.GetManifestResourceStream(file))
                {
                    if (s == null)
                        throw new InvalidOperationException("No page " + uri.OriginalString);
                    XAttribute cls = XElement.Load(s).Attribute(XName.Get("Class", StandIn.XamlLoader.XamlNamespace));
                    type = app.GetType(cls.Value, true);
                }
                pageTypes[file] = type;
            }
            return type;
        }
    }

    // The toolkit's on/off switch; a change of IsChecked raises Checked or Unchecked.
    public class ToggleSwitch : ContentControl
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked)
                    return;
                isChecked = value;
                // A null IsChecked raises Unchecked here; the toolkit's switch raises its
                // Indeterminate event for null.
                EventHandler<RoutedEventArgs> handler = value == true ? Checked : Unchecked;
                if (handler != null)
                    handler(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;
    }
}

namespace System.Windows.Navigation
{
    public class JournalEntry
    {
        internal JournalEntry(Uri source, PhoneApplicationPage page)
        {
            Source = source;
            Page = page;
        }

        // The URI as navigated, query included.
        public Uri Source { get; private set; }

        // The page instance that Back returns to.
        internal PhoneApplicationPage Page { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.BackStack.Count > 0; }
        }

        // Newest first.
        public IEnumerable<JournalEntry> BackStack
        {
            get { return frame.BackStack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public JournalEntry RemoveBackEntry()
        {
            JournalEntry entry = frame.BackStack[0];
            frame.BackStack.RemoveAt(0);
            return entry;
        }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            QueryString = new Dictionary<string, string>();
            string[] parts = uri.OriginalString.Split(new[] { '?' }, 2);
            if (parts.Length < 2)
                return;
            foreach (string pair in parts[1].Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content)
        {
            Uri = uri;
            Content = content;
        }

        public Uri Uri { get; private set; }
        public object Content { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
    }
}
