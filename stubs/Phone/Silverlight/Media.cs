// Stand-in for Silverlight for Windows Phone's brushes, images and storyboards (System.Windows.Media,
// .Imaging, .Animation); Storyboard.Begin sets each animation's final value at once.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        // "#AARRGGBB", "#RRGGBB" or a name from Colors.
        internal static Color Parse(string text)
        {
            // Only the four names in Colors resolve. Any other name makes GetProperty give null,
            // so the cast throws, while Silverlight's XAML accepts all its named colors.
            if (!text.StartsWith("#"))
                return (Color)typeof(Colors).GetProperty(text).GetValue(null);
            uint v = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7)
                v |= 0xFF000000;
            return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }

    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class ImageSource
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    // An image file in the app's folder, named by a relative URI.
    public class BitmapImage : ImageSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline
    {
        // Storyboard.TargetName and Storyboard.TargetProperty as written in the XAML.
        internal string TargetName;
        internal string TargetProperty;

        internal abstract object FinalValue { get; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }

        internal override object FinalValue
        {
            get { return To; }
        }
    }

    public class DiscreteObjectKeyFrame
    {
        public object Value { get; set; }
    }

    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        internal readonly List<DiscreteObjectKeyFrame> KeyFrames = new List<DiscreteObjectKeyFrame>();

        internal override object FinalValue
        {
            get { return KeyFrames.Count > 0 ? KeyFrames[KeyFrames.Count - 1].Value : null; }
        }
    }

    public class Storyboard : Timeline
    {
        // The element whose names TargetName refers to.
        internal FrameworkElement Scope;
        internal readonly List<Timeline> Children = new List<Timeline>();

        internal override object FinalValue
        {
            get { return null; }
        }

        // No tweening: every animation jumps to its final value.
        public void Begin()
        {
            foreach (Timeline t in Children)
            {
                object target = Scope == null ? null : Scope.FindName(t.TargetName ?? TargetName);
                string path = (t.TargetProperty ?? TargetProperty ?? "").Trim('(', ')');
                // Only the path's last name is set, on the target itself. For example,
                // (Grid.Background).(SolidColorBrush.Color) trims to
                // Grid.Background).(SolidColorBrush.Color, and Color is then set on the grid,
                // whereas Silverlight follows the chain to the brush. A target name that is not
                // found is skipped, while Silverlight throws.
                if (target != null && t.FinalValue != null)
                    StandIn.XamlLoader.Assign(target, path.Substring(path.LastIndexOf('.') + 1), t.FinalValue);
            }
        }
    }
}
