// Stands in for Xamarin.Forms (XAML build step, XamlG): for every .xaml with x:Class it emits the
// partial class with its x:Name fields and InitializeComponent(), which loads the embedded XAML at run time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Generator
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        const string XUri = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006Uri = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly DiagnosticDescriptor XamlError = new DiagnosticDescriptor(
            "XFG001", "XAML could not be read", "{0}: {1}", "XamlG", DiagnosticSeverity.Error, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((f, ct) => f.Path + "\n" + f.GetText(ct)?.ToString())
                .Combine(context.CompilationProvider)
                .Select((pair, ct) =>
                {
                    var nl = pair.Left.IndexOf('\n');
                    return Generate(pair.Left.Substring(0, nl), pair.Left.Substring(nl + 1), pair.Right);
                });
            context.RegisterSourceOutput(files.Collect(), (spc, results) =>
            {
                foreach (var r in results.Where(r => r.Error != null))
                    spc.ReportDiagnostic(Diagnostic.Create(XamlError, Location.None, r.Path, r.Error));
                foreach (var g in results.Where(r => r.Error == null && r.Source != null).GroupBy(r => r.HintName))
                {
                    if (g.Count() > 1)
                        spc.ReportDiagnostic(Diagnostic.Create(XamlError, Location.None, g.First().Path,
                            "x:Class " + g.Key.Replace(".xaml.g.cs", "") + " is also in " + string.Join(", ", g.Skip(1).Select(r => r.Path))));
                    else
                        spc.AddSource(g.Key, SourceText.From(g.First().Source, Encoding.UTF8));
                }
            });
        }

        sealed class Result : IEquatable<Result>
        {
            public string Path, HintName, Source, Error;
            public bool Equals(Result o) => o != null && o.Path == Path && o.Source == Source && o.Error == Error;
            public override bool Equals(object o) => Equals(o as Result);
            public override int GetHashCode() => (Path ?? "").GetHashCode() ^ (Source ?? "").GetHashCode();
        }

        static Result Generate(string path, string text, Compilation compilation)
        {
            var result = new Result { Path = path };
            if (text == null)
                return result;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(text, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                result.Error = e.Message;
                return result;
            }
            var root = doc.Root;
            var xClass = (string)root.Attribute(XName.Get("Class", XUri)) ?? (string)root.Attribute(XName.Get("Class", X2006Uri));
            if (string.IsNullOrEmpty(xClass))
                return result;
            try
            {
                // The code-behind's own base class wins; the XAML root only supplies it when the code-behind has none.
                var symbol = compilation.GetTypeByMetadataName(xClass);
                var declaresBase = symbol != null && symbol.BaseType != null && symbol.BaseType.SpecialType != SpecialType.System_Object;
                // Members the code-behind already declares (its own InitializeComponent, its own fields) are not emitted again.
                var declared = new HashSet<string>();
                if (symbol != null)
                    foreach (var m in symbol.GetMembers())
                        if (!(m is IMethodSymbol method) || (method.Name == "InitializeComponent" && method.Parameters.Length == 0))
                            declared.Add(m.Name);
                result.Source = Emit(xClass, root, declaresBase, declared);
                result.HintName = xClass + ".xaml.g.cs";
            }
            catch (Exception e)
            {
                result.Error = e.Message;
            }
            return result;
        }

        static string Emit(string xClass, XElement root, bool declaresBase, HashSet<string> declared)
        {
            var dot = xClass.LastIndexOf('.');
            var ns = dot < 0 ? null : xClass.Substring(0, dot);
            var name = dot < 0 ? xClass : xClass.Substring(dot + 1);
            var fields = new List<KeyValuePair<string, string>>();
            var seen = new HashSet<string>();
            var rootName = (string)root.Attribute(XName.Get("Name", XUri)) ?? (string)root.Attribute(XName.Get("Name", X2006Uri));
            if (!string.IsNullOrEmpty(rootName))
            {
                seen.Add(rootName);
                fields.Add(new KeyValuePair<string, string>(rootName, "global::" + xClass));
            }
            CollectNames(root, fields, seen);
            fields.RemoveAll(f => declared.Contains(f.Key));

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated />");
            sb.AppendLine("#pragma warning disable");
            if (ns != null)
                sb.Append("namespace ").Append(ns).AppendLine(" {");
            sb.Append("    partial class ").Append(name);
            if (!declaresBase)
                sb.Append(" : ").Append(TypeOf(root));
            sb.AppendLine(" {");
            foreach (var f in fields)
                sb.Append("        private ").Append(f.Value).Append(' ').Append(Ident(f.Key)).AppendLine(";");
            if (declared.Contains("InitializeComponent"))
            {
                sb.AppendLine("    }");
                if (ns != null)
                    sb.AppendLine("}");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine("        private void InitializeComponent() {");
            sb.Append("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(").Append(name).AppendLine("));");
            foreach (var f in fields)
                sb.Append("            ").Append(Ident(f.Key)).Append(" = global::Xamarin.Forms.NameScopeExtensions.FindByName<")
                    .Append(f.Value).Append(">(this, \"").Append(f.Key).AppendLine("\");");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            if (ns != null)
                sb.AppendLine("}");
            return sb.ToString();
        }

        static void CollectNames(XElement e, List<KeyValuePair<string, string>> fields, HashSet<string> seen)
        {
            var xName = (string)e.Attribute(XName.Get("Name", XUri)) ?? (string)e.Attribute(XName.Get("Name", X2006Uri));
            if (!string.IsNullOrEmpty(xName) && seen.Add(xName))
                fields.Add(new KeyValuePair<string, string>(xName, TypeOf(e)));
            foreach (var child in e.Elements())
            {
                if (child.Name.NamespaceName == FormsUri &&
                    (child.Name.LocalName == "DataTemplate" || child.Name.LocalName == "ControlTemplate" ||
                     child.Name.LocalName == "Style" || child.Name.LocalName == "VisualStateManager.VisualStateGroups"))
                    continue;
                CollectNames(child, fields, seen);
            }
        }

        static string TypeOf(XElement e)
        {
            var typeArgs = (string)e.Attribute(XName.Get("TypeArguments", XUri)) ?? (string)e.Attribute(XName.Get("TypeArguments", X2006Uri));
            var args = new List<string>();
            if (!string.IsNullOrWhiteSpace(typeArgs))
            {
                foreach (var a in typeArgs.Split(','))
                {
                    var t = a.Trim();
                    var colon = t.IndexOf(':');
                    var prefix = colon < 0 ? "" : t.Substring(0, colon);
                    var local = colon < 0 ? t : t.Substring(colon + 1);
                    var nsUri = prefix.Length == 0 ? e.GetDefaultNamespace().NamespaceName : e.GetNamespaceOfPrefix(prefix)?.NamespaceName;
                    if (nsUri == null)
                        throw new InvalidOperationException("undeclared xmlns prefix '" + prefix + "' in x:TypeArguments=\"" + typeArgs + "\"");
                    args.Add(TypeName(nsUri, local));
                }
            }
            var name = TypeName(e.Name.NamespaceName, e.Name.LocalName);
            return args.Count == 0 ? name : name + "<" + string.Join(", ", args) + ">";
        }

        static string TypeName(string nsUri, string local)
        {
            if (nsUri == XUri || nsUri == X2006Uri)
            {
                switch (local)
                {
                    case "String": return "string";
                    case "Double": return "double";
                    case "Single": return "float";
                    case "Int32": return "int";
                    case "Int64": return "long";
                    case "Int16": return "short";
                    case "Byte": return "byte";
                    case "Boolean": return "bool";
                    case "Char": return "char";
                    case "Decimal": return "decimal";
                    case "Object": return "object";
                    case "TimeSpan": return "global::System.TimeSpan";
                    case "DateTime": return "global::System.DateTime";
                    case "Uri": return "global::System.Uri";
                    case "Array": return "global::System.Array";
                    default: return "global::Xamarin.Forms.Xaml." + local;
                }
            }
            string clrNs;
            if (nsUri == FormsUri)
                clrNs = "Xamarin.Forms";
            else if (nsUri.StartsWith("clr-namespace:", StringComparison.Ordinal) || nsUri.StartsWith("using:", StringComparison.Ordinal))
            {
                clrNs = nsUri.Substring(nsUri.IndexOf(':') + 1);
                var semi = clrNs.IndexOf(';');
                if (semi >= 0)
                    clrNs = clrNs.Substring(0, semi);
                clrNs = clrNs.Trim();
            }
            else
                throw new InvalidOperationException("unknown xmlns '" + nsUri + "' for element " + local);
            if (local.IndexOf('.') >= 0)
                throw new InvalidOperationException("property element " + local + " cannot carry x:Name");
            return "global::" + clrNs + "." + local;
        }

        static string Ident(string name)
        {
            return SyntaxFacts.GetKeywordKind(name) != SyntaxKind.None ? "@" + name : name;
        }
    }
}
