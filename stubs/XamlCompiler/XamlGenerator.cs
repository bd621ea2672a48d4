// Stand-in for the phone platform's XAML compiler: for each .xaml with x:Class it writes the partial
// class with one field per x:Name and InitializeComponent (LoadComponent, then FindName).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlCompiler
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The namespaces Silverlight's default XAML namespace stands for, in lookup order.
        static readonly string[] DefaultNamespaces =
        {
            "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media.Animation",
            "System.Windows.Media", "System.Windows.Media.Imaging", "System.Windows", "System.Windows.Documents"
        };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml"));
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) =>
            {
                string text = pair.Left.GetText(spc.CancellationToken)?.ToString();
                if (text == null)
                    return;
                string fileName = Path.GetFileName(pair.Left.Path);
                string source = Generate(XElement.Parse(text), fileName, pair.Right);
                if (source != null)
                    spc.AddSource(fileName + ".g.cs", source);
            });
        }

        static string Generate(XElement root, string fileName, Compilation compilation)
        {
            string cls = (string)root.Attribute(X + "Class");
            if (cls == null)
                return null;
            int dot = cls.LastIndexOf('.');

            // Named elements, less property elements and names inside templates.
            var named = root.Descendants()
                .Where(e => e.Attribute(X + "Name") != null && !e.Name.LocalName.Contains("."))
                .Where(e => !e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate"))
                .Select(e => new { Name = (string)e.Attribute(X + "Name"), Type = Resolve(e.Name, compilation) })
                .ToList();

            var sb = new StringBuilder();
            sb.AppendLine("// Generated from " + fileName + " by the stand-in XAML compiler.");
            sb.AppendLine("namespace " + cls.Substring(0, dot));
            sb.AppendLine("{");
            sb.AppendLine("    partial class " + cls.Substring(dot + 1));
            sb.AppendLine("    {");
            foreach (var n in named)
                sb.AppendLine("        internal " + n.Type + " " + n.Name + ";");
            sb.AppendLine("        private bool _contentLoaded;");
            sb.AppendLine();
            sb.AppendLine("        public void InitializeComponent()");
            sb.AppendLine("        {");
            sb.AppendLine("            if (_contentLoaded)");
            sb.AppendLine("                return;");
            sb.AppendLine("            _contentLoaded = true;");
            sb.AppendLine("            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/"
                + compilation.AssemblyName + ";component/" + fileName + "\", global::System.UriKind.Relative));");
            foreach (var n in named)
                sb.AppendLine("            this." + n.Name + " = (" + n.Type + ")this.FindName(\"" + n.Name + "\");");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            return sb.ToString();
        }

        // The element's type as Silverlight resolved it: clr-namespace:X names X, anything else is
        // the default namespace.
        static string Resolve(XName name, Compilation compilation)
        {
            string xmlns = name.NamespaceName;
            IEnumerable<string> spaces = xmlns.StartsWith("clr-namespace:")
                ? new[] { xmlns.Substring(14).Split(';')[0] }
                : DefaultNamespaces;
            foreach (string ns in spaces)
            {
                INamedTypeSymbol type = compilation.GetTypeByMetadataName(ns + "." + name.LocalName);
                if (type != null)
                    return type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
            }
            // A type found in none of the namespaces becomes object in this stub, whereas the
            // platform's XAML compiler stops the build with an error for an unknown element type.
            return "object";
        }
    }
}
