// Stand-in for Silverlight's XAML reader behind Application.LoadComponent: builds the elements of an
// embedded .xaml, sets the properties it knows, hooks event attributes to the component's methods
// and collects named storyboards and lifetime objects. Values it cannot use are passed over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace StandIn
{
    internal class XamlLoader
    {
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The namespaces Silverlight's default XAML namespace stands for, in lookup order.
        private static readonly string[] defaultNamespaces =
        {
            "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media.Animation",
            "System.Windows.Media", "System.Windows.Media.Imaging", "System.Windows", "System.Windows.Documents"
        };
        private static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        private readonly object component;
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        private XamlLoader(object component)
        {
            this.component = component;
        }

        // uri is "/Assembly;component/File.xaml"; the resource is named by the file name.
        internal static void Load(object component, Uri uri)
        {
            // Only the file name picks the resource, so File.xaml in two folders of one assembly
            // give the same name; Silverlight resolves the whole path after ;component.
            string file = uri.OriginalString.Substring(uri.OriginalString.LastIndexOf('/') + 1);
            XElement root;
            using (Stream s = component.GetType().Assembly.GetManifestResourceStream(file))
            {
                if (s == null)
                    throw new InvalidOperationException("No XAML resource " + file);
                root = XElement.Load(s);
            }
            XamlLoader loader = new XamlLoader(component);
            if (component is FrameworkElement scope)
                scope.Names = loader.names;
            loader.Apply(component, root);
        }

        private object Build(XElement e)
        {
            Type type = Resolve(e.Name);
            // An element whose type cannot be resolved gives null and is dropped with all its
            // content, while Silverlight's parser throws a XamlParseException.
            if (type == null)
                return null;
            if (type.IsEnum)
                return Enum.Parse(type, e.Value.Trim());
            object obj = Activator.CreateInstance(type);
            if (obj is DataTemplate template)
            {
                template.Xaml = e;
                return obj;
            }
            if (obj is Storyboard storyboard)
                storyboard.Scope = component as FrameworkElement;
            Apply(obj, e);
            return obj;
        }

        private void Apply(object obj, XElement e)
        {
            foreach (XAttribute a in e.Attributes().Where(x => !x.IsNamespaceDeclaration))
            {
                string name = a.Name.LocalName;
                Timeline timeline = obj as Timeline;
                if (name == "Name" && (a.Name.Namespace == XNamespace.None || a.Name.NamespaceName == XamlNamespace))
                {
                    names[a.Value] = obj;
                    Assign(obj, name, a.Value);
                }
                else if (a.Name.Namespace != XNamespace.None)
                    continue;
                else if (timeline != null && name == "Storyboard.TargetName")
                    timeline.TargetName = a.Value;
                else if (timeline != null && name == "Storyboard.TargetProperty")
                    timeline.TargetProperty = a.Value;
                else if (obj.GetType().GetEvent(name) != null)
                    Hook(obj, obj.GetType().GetEvent(name), a.Value);
                else
                    Assign(obj, name, a.Value);
            }
            foreach (XElement c in e.Elements())
            {
                int dot = c.Name.LocalName.IndexOf('.');
                string property = c.Name.LocalName.Substring(dot + 1);
                if (dot < 0)
                    AddChild(obj, Build(c));
                else if (property == "Resources")
                    foreach (XElement r in c.Elements())
                        Build(r);
                else if (property == "ApplicationLifetimeObjects")
                    foreach (object o in c.Elements().Select(Build).Where(o => o != null))
                        ((Application)obj).ApplicationLifetimeObjects.Add(o);
                else if (c.HasElements)
                    Assign(obj, property, Build(c.Elements().First()));
            }
            string text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (text.Length > 0)
                Assign(obj, obj.GetType().GetProperty("Text") != null ? "Text" : "Content", text);
        }

        private static void AddChild(object parent, object child)
        {
            if (parent is Panel panel && child is UIElement element)
                panel.Children.Add(element);
            else if (parent is ListBox list && child != null)
            {
                list.Items.Add(child);
                if (child is UIElement item)
                    item.Owner = list;
            }
            else if (parent is ContentControl control && child != null)
                control.Content = child;
            else if (parent is Storyboard storyboard && child is Timeline timeline)
                storyboard.Children.Add(timeline);
            else if (parent is ObjectAnimationUsingKeyFrames animation && child is DiscreteObjectKeyFrame frame)
                animation.KeyFrames.Add(frame);
        }

        // An event attribute names a method of the component.
        private void Hook(object obj, EventInfo ev, string method)
        {
            MethodInfo m = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Delegate handler = m == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, component, m, false);
            // A handler method that is missing or whose signature does not fit the event is
            // skipped silently, while Silverlight fails the load.
            if (handler != null)
                ev.AddEventHandler(obj, handler);
        }

        // Sets a public property, converting XAML text to its type; passes over what does not fit.
        internal static void Assign(object obj, string name, object value)
        {
            PropertyInfo p = obj.GetType().GetProperty(name);
            if (p == null || p.GetSetMethod() == null)
                return;
            if (value is string text && (text.StartsWith("{") || p.PropertyType != typeof(string) && p.PropertyType != typeof(object)))
                value = Convert(text, p.PropertyType);
            if (value != null && p.PropertyType.IsInstanceOfType(value))
                p.SetValue(obj, value);
        }

        private static object Convert(string text, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                // Markup extensions such as {Binding} or {StaticResource} give null, so the
                // property keeps its default; Silverlight evaluates them.
                if (text.StartsWith("{"))
                    return null;
                if (t == typeof(double))
                    return double.Parse(text, CultureInfo.InvariantCulture);
                if (t == typeof(bool))
                    return bool.Parse(text);
                if (t.IsEnum)
                    return Enum.Parse(t, text);
                if (t == typeof(Brush))
                    return new SolidColorBrush(Color.Parse(text));
                if (t == typeof(Thickness))
                {
                    double[] v = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                    return v.Length == 4 ? new Thickness(v[0], v[1], v[2], v[3])
                        : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[0], v[0], v[0]);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        // clr-namespace:X names X; any other XAML namespace is Silverlight's default one.
        private static Type Resolve(XName name)
        {
            Type type;
            if (types.TryGetValue(name, out type))
                return type;
            string xmlns = name.NamespaceName;
            IEnumerable<string> spaces = xmlns.StartsWith("clr-namespace:")
                ? new[] { xmlns.Substring(14).Split(';')[0] }
                : defaultNamespaces;
            type = spaces
                .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)))
                .FirstOrDefault(t => t != null && (t.IsEnum || !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null));
            types[name] = type;
            return type;
        }
    }
}
