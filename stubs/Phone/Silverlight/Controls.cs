// Stand-in for Silverlight for Windows Phone's controls and shapes (System.Windows.Controls,
// .Primitives, .Shapes, Microsoft.Expression.Shapes): they keep their properties and raise their
// events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only insertion sets Owner, and nothing is checked: an item put in through the indexer
        /// gets no Owner, and a removed one keeps its Owner. Silverlight sets and clears the parent
        /// in every case and throws for an element that already has a parent.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> Kids
        {
            get { return Children; }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                // Replaced content keeps this control as its Owner, and content that already has
                // an owner is taken without complaint; Silverlight throws when the element is
                // already a child of another.
                content = value;
                if (value is UIElement)
                    ((UIElement)value).Owner = this;
            }
        }

        internal override IEnumerable<UIElement> Kids
        {
            get { return content is UIElement ? new[] { (UIElement)content } : Enumerable.Empty<UIElement>(); }
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Control
    {
        private int selectedIndex = -1;

        // Items written in the XAML (elements or values).
        internal readonly List<object> Items = new List<object>();

        /// <summary>
        /// This is only stored: no items are generated from it, and Kids never reaches them.
        /// Silverlight also throws when ItemsSource is set while Items is not empty, which is not
        /// checked here.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex)
                    return;
                selectedIndex = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs { OriginalSource = this });
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        internal override IEnumerable<UIElement> Kids
        {
            get { return Items.OfType<UIElement>(); }
        }
    }

    public class Slider : RangeBase
    {
        public Slider()
        {
            Maximum = 10;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    // Value stays within Minimum..Maximum; a change raises ValueChanged.
    public class RangeBase : Control
    {
        private double minimum, maximum = 1, current, requested;

        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; Coerce(); }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; Coerce(); }
        }

        public double Value
        {
            get { return current; }
            set { requested = value; Coerce(); }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        private void Coerce()
        {
            double old = current;
            current = Math.Max(minimum, Math.Min(Math.Max(minimum, maximum), requested));
            if (current != old && ValueChanged != null)
                ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, current) { OriginalSource = this });
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Rectangle : Shape
    {
    }

    public class Ellipse : Shape
    {
    }

    public class Path : Shape
    {
    }
}

namespace Microsoft.Expression.Shapes
{
    public class Arc : System.Windows.Shapes.Shape
    {
    }
}
