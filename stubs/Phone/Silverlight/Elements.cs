// Stand-in for Silverlight for Windows Phone's element tree (System.Windows): elements keep their
// properties and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    // A ListBox item template; the stand-in keeps its XAML to print the items' texts.
    public class DataTemplate
    {
        internal Xml.Linq.XElement Xaml;
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;

        // The element that holds this one (panel, content control, list box or frame).
        internal UIElement Owner;

        public event EventHandler<GestureEventArgs> Tap;
        public event RoutedEventHandler LostFocus
        {
            // Focus is not modelled.
            add { }
            remove { }
        }

        internal virtual IEnumerable<UIElement> Kids
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        internal void RaiseTap(GestureEventArgs e)
        {
            if (Tap != null)
                Tap(this, e);
        }

        // Visible when neither it nor an element holding it is collapsed.
        internal bool IsShown
        {
            get { return Visibility == Visibility.Visible && (Owner == null || Owner.IsShown); }
        }

        // This element and all it holds, depth first.
        internal IEnumerable<UIElement> Tree()
        {
            yield return this;
            foreach (UIElement kid in Kids)
                foreach (UIElement e in kid.Tree())
                    yield return e;
        }
    }

    public class FrameworkElement : UIElement
    {
        // Set on the element that a XAML file was loaded into: its x:Name scope.
        internal Dictionary<string, object> Names;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.Owner)
            {
                FrameworkElement f = e as FrameworkElement;
                if (f != null && f.Names != null)
                {
                    object found;
                    return f.Names.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Ink
{
    // Only imported by the pages; nothing in it is used.
    internal class InkPlaceholder
    {
    }
}
