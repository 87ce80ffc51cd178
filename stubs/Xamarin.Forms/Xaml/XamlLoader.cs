// Stands in for Xamarin.Forms (XAML): the runtime XAML loader that builds the element tree of an x:Class on its instance.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            new XamlLoader("XAML string", view?.GetType().Assembly ?? typeof(XamlLoader).Assembly, view).LoadRoot(doc.Root);
            return view;
        }
    }

    sealed class XamlLoader
    {
        public const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        public const string XUri = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006Uri = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string McUri = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const string DesignUri = "http://xamarin.com/schemas/2014/forms/design";
        const string BlendUri = "http://schemas.microsoft.com/expression/blend/2008";

        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> classIndex = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();
        static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();
        static readonly ConcurrentDictionary<Assembly, bool> referencesLoaded = new ConcurrentDictionary<Assembly, bool>();

        static readonly Dictionary<string, Type> xTypes = new Dictionary<string, Type>
        {
            { "String", typeof(string) }, { "Double", typeof(double) }, { "Single", typeof(float) },
            { "Int32", typeof(int) }, { "Int64", typeof(long) }, { "Int16", typeof(short) }, { "Byte", typeof(byte) },
            { "Boolean", typeof(bool) }, { "Char", typeof(char) }, { "Decimal", typeof(decimal) }, { "Object", typeof(object) },
            { "TimeSpan", typeof(TimeSpan) }, { "DateTime", typeof(DateTime) }, { "Uri", typeof(Uri) }
        };

        readonly string file;
        readonly Assembly assembly;
        readonly object root;

        public XamlLoader(string file, Assembly assembly, object root)
        {
            this.file = file;
            this.assembly = assembly;
            this.root = root;
        }

        public static void Load(object view, Type callingType)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            var asm = callingType.Assembly;
            var index = IndexOf(asm);
            if (!index.TryGetValue(callingType.FullName, out var resource))
                throw new XamlParseException("no embedded .xaml with x:Class=\"" + callingType.FullName + "\" in assembly " + asm.GetName().Name);
            new XamlLoader(resource, asm, view).LoadRoot(ReadResource(asm, resource).Root);
        }

        static Dictionary<string, string> IndexOf(Assembly asm)
        {
            return classIndex.GetOrAdd(asm, a =>
            {
                var map = new Dictionary<string, string>();
                foreach (var name in a.GetManifestResourceNames())
                {
                    if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                        continue;
                    using (var stream = a.GetManifestResourceStream(name))
                    using (var reader = XmlReader.Create(stream))
                    {
                        try
                        {
                            if (reader.MoveToContent() != XmlNodeType.Element)
                                continue;
                            var cls = reader.GetAttribute("Class", XUri) ?? reader.GetAttribute("Class", X2006Uri);
                            if (!string.IsNullOrEmpty(cls))
                            {
                                if (map.TryGetValue(cls, out var other))
                                    throw new XamlParseException("x:Class " + cls + " is in two XAML resources: " + other + " and " + name);
                                map[cls] = name;
                            }
                        }
                        catch (XmlException e)
                        {
                            throw new XamlParseException(e.Message, name, null, e);
                        }
                    }
                }
                return map;
            });
        }

        static XDocument ReadResource(Assembly asm, string resource)
        {
            using (var stream = asm.GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new XamlParseException("embedded XAML resource not found", resource);
                try
                {
                    return XDocument.Load(stream, LoadOptions.SetLineInfo);
                }
                catch (XmlException e)
                {
                    throw new XamlParseException(e.Message, resource, null, e);
                }
            }
        }

        // ---- build context ----

        internal sealed class Frame
        {
            public readonly Frame Parent;
            public readonly object Obj;
            public readonly XElement Node;

            public Frame(Frame parent, object obj, XElement node)
            {
                Parent = parent;
                Obj = obj;
                Node = node;
            }
        }

        internal sealed class Names
        {
            public readonly Names Parent;
            public readonly INameScope Scope;
            public readonly Dictionary<string, object> Map = new Dictionary<string, object>();

            public Names(Names parent, INameScope scope)
            {
                Parent = parent;
                Scope = scope;
            }

            public object Find(string name)
            {
                for (var n = this; n != null; n = n.Parent)
                    if (n.Map.TryGetValue(name, out var v))
                        return v;
                return null;
            }
        }

        internal sealed class Ctx
        {
            public Frame Frame;
            public Names Names;
            public List<Action> Deferred;
            public bool Final;

            public Ctx Push(object obj, XElement node) => new Ctx { Frame = new Frame(Frame, obj, node), Names = Names, Deferred = Deferred, Final = Final };
            public Ctx AsFinal() => new Ctx { Frame = Frame, Names = Names, Deferred = Deferred, Final = true };
        }

        sealed class DeferException : Exception
        {
        }

        internal sealed class Member
        {
            public string Name;
            public BindableProperty Bp;
            public PropertyInfo Prop;
            public EventInfo Event;
            public Type Type;
            public MemberInfo ConverterSource;
            public Type Declarer;
            public bool Attached;

            public object Target => (object)Bp ?? Prop;
        }

        // ---- entry ----

        public void LoadRoot(XElement node)
        {
            INameScope scope = null;
            if (root is BindableObject bo)
            {
                scope = NameScope.GetNameScope(bo);
                if (scope == null)
                {
                    scope = new NameScope();
                    NameScope.SetNameScope(bo, scope);
                }
            }
            var ctx = new Ctx { Names = new Names(null, scope ?? new NameScope()), Deferred = new List<Action>() };
            Wrap(node, () => Populate(root, node, ctx, null, true));
            RunDeferred(ctx);
        }

        void RunDeferred(Ctx ctx)
        {
            var list = ctx.Deferred;
            ctx.Deferred = new List<Action>();
            ctx.Final = true;
            foreach (var a in list)
                a();
        }

        T Wrap<T>(IXmlLineInfo line, Func<T> f)
        {
            try
            {
                return f();
            }
            catch (DeferException)
            {
                throw;
            }
            catch (XamlParseException e) when (e.XamlFile == null)
            {
                throw new XamlParseException(e.Message, file, line, e.InnerException ?? e);
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (TargetInvocationException e) when (e.InnerException is XamlParseException xpe && xpe.XamlFile != null)
            {
                throw xpe;
            }
            catch (Exception e)
            {
                throw new XamlParseException((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message, file, line, e);
            }
        }

        void Wrap(IXmlLineInfo line, Action a) => Wrap<object>(line, () => { a(); return null; });

        Exception Error(string message, IXmlLineInfo line) => new XamlParseException(message, file, line);

        // ---- objects ----

        object Create(XElement node, Ctx ctx, out string key)
        {
            key = (string)node.Attribute(XName.Get("Key", XUri)) ?? (string)node.Attribute(XName.Get("Key", X2006Uri));
            return Wrap(node, () =>
            {
                try
                {
                    return CreateCore(node, ctx);
                }
                catch (DeferException)
                {
                    throw Error("x:Reference names an element that is not created yet", node);
                }
            });
        }

        object CreateCore(XElement node, Ctx ctx)
        {
            var ns = node.Name.NamespaceName;
            if ((ns == XUri || ns == X2006Uri) && xTypes.TryGetValue(node.Name.LocalName, out var primitive))
            {
                var text = node.Value.Trim();
                var arguments = node.Elements().FirstOrDefault(c => c.Name.LocalName == "Arguments");
                if (node.HasElements && arguments == null)
                    throw Error("x:" + node.Name.LocalName + " takes text content only", node);
                return primitive == typeof(string) ? node.Value : ConvertString(text, primitive, null, null, ctx, node);
            }
            var type = ResolveElementType(node, false);
            if (type.IsGenericType && type.GetGenericTypeDefinition().FullName == "Xamarin.Forms.OnPlatform`1")
                return EvalOnPlatform(node, type.GetGenericArguments()[0], ctx);
            if (!node.HasElements && !string.IsNullOrWhiteSpace(node.Value) && ContentPropertyName(type) == null
                && !node.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
                return ConvertString(node.Value.Trim(), type, null, null, ctx, node);

            var consumed = new HashSet<string>();
            var obj = Instantiate(type, node, ctx, consumed);
            if (obj is IDataTemplate template && node.Elements().Any(c => !IsPropertyElement(c)))
            {
                var content = node.Elements().Where(c => !IsPropertyElement(c)).ToList();
                if (content.Count != 1)
                    throw Error(type.Name + " takes exactly one content element", node);
                var frame = ctx.Frame;
                var names = ctx.Names;
                var contentNode = content[0];
                Populate(obj, node, ctx, consumed, false, skipContent: true);
                template.LoadTemplate = () => Wrap(contentNode, () => BuildTemplate(contentNode, frame, names));
                return obj;
            }
            Populate(obj, node, ctx, consumed, false);
            return obj;
        }

        object BuildTemplate(XElement contentNode, Frame frame, Names names)
        {
            var scope = new NameScope();
            var ctx = new Ctx { Frame = frame, Names = new Names(names, scope), Deferred = new List<Action>() };
            var value = Provide(Create(contentNode, ctx, out _), null, null, ctx, contentNode);
            if (value is BindableObject bo && NameScope.GetNameScope(bo) == null)
                NameScope.SetNameScope(bo, scope);
            RunDeferred(ctx);
            return value;
        }

        object Instantiate(Type type, XElement node, Ctx ctx, HashSet<string> consumed)
        {
            var argsNode = node.Elements().FirstOrDefault(c => (c.Name.NamespaceName == XUri || c.Name.NamespaceName == X2006Uri) && c.Name.LocalName == "Arguments");
            if (argsNode != null)
            {
                var args = argsNode.Elements().Select(a => Provide(Create(a, ctx, out _), null, null, ctx, a)).ToArray();
                foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length != args.Length)
                        continue;
                    var converted = new object[args.Length];
                    var ok = true;
                    for (var i = 0; i < ps.Length && ok; i++)
                        ok = TryConvertValue(args[i], ps[i].ParameterType, ctx, node, out converted[i]);
                    if (ok)
                        return ctor.Invoke(converted);
                }
                throw Error("no constructor of " + type.FullName + " takes the " + args.Length + " x:Arguments given", argsNode);
            }
            if (type.IsAbstract || type.IsInterface)
                throw Error("cannot create an instance of abstract type " + type.FullName, node);
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            var parameterless = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (parameterless != null)
                return parameterless.Invoke(null);
            // Types like Style(Type targetType) and DataTrigger(Type targetType): match constructor parameters to attributes.
            var attrs = node.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None).ToList();
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var ps = ctor.GetParameters();
                if (ps.Length == 0)
                    continue;
                var values = new object[ps.Length];
                var ok = true;
                for (var i = 0; i < ps.Length && ok; i++)
                {
                    var attr = attrs.FirstOrDefault(a => string.Equals(a.Name.LocalName, ps[i].Name, StringComparison.OrdinalIgnoreCase));
                    if (attr == null)
                        ok = false;
                    else if (MarkupParser.IsMarkup(attr.Value))
                        values[i] = ConvertValue(EvalMarkup(MarkupParser.Parse(attr.Value), ctx, node, null, null), ps[i].ParameterType, null, null, ctx, attr);
                    else
                        values[i] = ConvertString(MarkupParser.Unescape(attr.Value), ps[i].ParameterType, null, null, ctx, attr);
                }
                if (!ok)
                    continue;
                foreach (var p in ps)
                    consumed.Add(attrs.First(a => string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase)).Name.LocalName);
                return ctor.Invoke(values);
            }
            throw Error("type " + type.FullName + " has no parameterless constructor and no constructor matching its attributes", node);
        }

        void Populate(object obj, XElement node, Ctx outer, HashSet<string> consumed, bool isRoot, bool skipContent = false)
        {
            var xName = (string)node.Attribute(XName.Get("Name", XUri)) ?? (string)node.Attribute(XName.Get("Name", X2006Uri));
            if (!string.IsNullOrEmpty(xName))
                RegisterName(xName, obj, outer, node);
            var ctx = outer.Push(obj, node);

            var attributes = node.Attributes()
                .Where(a => !a.IsNamespaceDeclaration && (consumed == null || a.Name.Namespace != XNamespace.None || !consumed.Contains(a.Name.LocalName)))
                .OrderBy(a => a.Name.Namespace == XNamespace.None && (a.Name.LocalName == "Property" || a.Name.LocalName == "TargetType") ? 0 : 1)
                .ToList();
            foreach (var a in attributes)
                ApplyAttribute(obj, a, ctx);

            var content = new List<XElement>();
            string text = null;
            foreach (var child in node.Nodes())
            {
                if (child is XElement e)
                {
                    if (IsDirective(e) && !xTypes.ContainsKey(e.Name.LocalName))
                    {
                        // Any x: element other than x:Arguments and the primitive names in xTypes
                        // throws here, so content such as x:Array, which Xamarin.Forms accepts,
                        // fails in this loader.
                        if (e.Name.LocalName != "Arguments")
                            throw Error("unsupported x:" + e.Name.LocalName + " element", e);
                    }
                    else if (IsPropertyElement(e))
                        Wrap(e, () => ApplyPropertyElement(obj, e, ctx));
                    else
                        content.Add(e);
                }
                else if (child is XText t && !string.IsNullOrWhiteSpace(t.Value))
                    text = (text ?? "") + t.Value;
            }
            if (skipContent || (content.Count == 0 && text == null))
                return;
            if (content.Count > 0 && text != null)
                throw Error("element " + node.Name.LocalName + " mixes text and element content", node);
            ApplyContent(obj, node, content, text?.Trim(), ctx);
        }

        void RegisterName(string name, object obj, Ctx ctx, IXmlLineInfo line)
        {
            if (ctx.Names.Map.ContainsKey(name))
                throw Error("x:Name " + name + " is used twice", line);
            ctx.Names.Map[name] = obj;
            ctx.Names.Scope?.RegisterName(name, obj);
        }

        static bool IsDirective(XElement e) => e.Name.NamespaceName == XUri || e.Name.NamespaceName == X2006Uri;

        static bool IsPropertyElement(XElement e) => e.Name.LocalName.IndexOf('.') > 0 && !IsDirective(e);

        // ---- attributes ----

        void ApplyAttribute(object obj, XAttribute a, Ctx ctx)
        {
            var ns = a.Name.NamespaceName;
            if (ns == XUri || ns == X2006Uri)
            {
                switch (a.Name.LocalName)
                {
                    case "Name":
                    case "Key":
                    case "Class":
                    case "ClassModifier":
                    case "FieldModifier":
                    case "TypeArguments":
                    case "DataType":
                    case "Uid":
                        return;
                    // Any other x: attribute throws, including x:FactoryMethod, which
                    // Xamarin.Forms supports for creating an object through a static method
                    // together with x:Arguments.
                    default:
                        throw Error("unsupported directive x:" + a.Name.LocalName, a);
                }
            }
            if (ns == McUri || ns == DesignUri || ns == BlendUri)
                return;
            var node = a.Parent;
            try
            {
                Wrap(a, () =>
                {
                    if (obj is ResourceDictionary rd && a.Name.LocalName == "Source" && ns.Length == 0)
                    {
                        LoadSource(rd, a.Value, a);
                        return;
                    }
                    var member = ResolveMember(obj, a.Name, node, true);
                    if (member.Event != null)
                    {
                        WireEvent(obj, member.Event, a.Value, ctx, a);
                        return;
                    }
                    var value = MarkupParser.IsMarkup(a.Value)
                        ? EvalMarkup(MarkupParser.Parse(a.Value), ctx, node, obj, member)
                        : (object)new Literal(MarkupParser.Unescape(a.Value));
                    SetMember(obj, member, value, ctx, a);
                });
            }
            catch (DeferException)
            {
                if (ctx.Final)
                    throw Error("x:Reference in " + a.Name.LocalName + "=\"" + a.Value + "\" names no element", a);
                ctx.Deferred.Add(() => ApplyAttribute(obj, a, ctx.AsFinal()));
            }
        }

        sealed class Literal
        {
            public readonly string Text;
            public Literal(string text) { Text = text; }
        }

        void WireEvent(object obj, EventInfo ev, string handlerName, Ctx ctx, IXmlLineInfo line)
        {
            MethodInfo method = null;
            for (var t = root.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == handlerName && m.GetParameters().Length == 2);
            if (method == null)
                throw Error("no handler method " + handlerName + " on " + root.GetType().FullName + " for event " + ev.Name, line);
            var handler = method.IsStatic
                ? Delegate.CreateDelegate(ev.EventHandlerType, method, false)
                : Delegate.CreateDelegate(ev.EventHandlerType, root, method, false);
            if (handler == null)
                throw Error("handler " + handlerName + " does not match event " + ev.Name + " (" + ev.EventHandlerType.Name + ")", line);
            ev.AddEventHandler(obj, handler);
        }

        Member ResolveMember(object obj, XName name, XElement context, bool isAttribute)
        {
            var local = name.LocalName;
            var dot = local.LastIndexOf('.');
            if (dot < 0)
            {
                var m = FindMember(obj.GetType(), local);
                if (m == null)
                    throw Error("type " + obj.GetType().FullName + " has no property, bindable property or event named " + local, context);
                return m;
            }
            var ownerName = local.Substring(0, dot);
            var prop = local.Substring(dot + 1);
            var nsUri = name.NamespaceName.Length > 0 ? name.NamespaceName : context.GetDefaultNamespace().NamespaceName;
            var owner = OwnerInHierarchy(obj.GetType(), nsUri, ownerName) ?? ResolveType(nsUri, ownerName, null, context);
            if (owner.IsInstanceOfType(obj))
            {
                var m = FindMember(obj.GetType(), prop);
                if (m != null)
                    return m;
            }
            var bp = FindBindableProperty(owner, prop);
            if (bp == null)
                throw Error("no attached property " + ownerName + "." + prop + " (static " + prop + "Property on " + owner.FullName + ")", context);
            var getter = owner.GetMethod("Get" + prop, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return new Member { Name = prop, Bp = bp, Type = bp.ReturnType, ConverterSource = getter, Declarer = owner, Attached = true };
        }

        static Type OwnerInHierarchy(Type type, string nsUri, string ownerName)
        {
            var namespaces = ClrNamespaces(nsUri);
            if (namespaces == null)
                return null;
            for (var t = type; t != null; t = t.BaseType)
            {
                var n = t.Name;
                var tick = n.IndexOf('`');
                if (tick >= 0)
                    n = n.Substring(0, tick);
                if (n == ownerName && namespaces.Contains(t.Namespace))
                    return t;
            }
            return null;
        }

        static readonly ConcurrentDictionary<(Type, string), Member> memberCache = new ConcurrentDictionary<(Type, string), Member>();

        static Member FindMember(Type type, string name) => memberCache.GetOrAdd((type, name), k => FindMemberCore(k.Item1, k.Item2));

        static Member FindMemberCore(Type type, string name)
        {
            var ev = type.GetEvent(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (ev != null)
                return new Member { Name = name, Event = ev };
            var bp = FindBindableProperty(type, name);
            var prop = FindProperty(type, name);
            if (bp == null && prop == null)
                return null;
            return new Member { Name = name, Bp = bp, Prop = prop, Type = prop?.PropertyType ?? bp.ReturnType, ConverterSource = prop, Declarer = type };
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return p;
            }
            return null;
        }

        internal static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && typeof(BindableProperty).IsAssignableFrom(f.FieldType))
                    return (BindableProperty)f.GetValue(null);
                var p = t.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (p != null && typeof(BindableProperty).IsAssignableFrom(p.PropertyType))
                    return (BindableProperty)p.GetValue(null);
            }
            return null;
        }

        void SetMember(object obj, Member m, object value, Ctx ctx, IXmlLineInfo line)
        {
            if (value is Literal lit)
            {
                if (obj is Setter setter && m.Name == "Value" && setter.Property != null)
                    value = ConvertString(lit.Text, setter.Property.ReturnType, SetterConverterSource(setter, ctx), SetterTargetType(ctx), ctx, line);
                else
                    value = ConvertString(lit.Text, m.Type, m.ConverterSource, m.Declarer, ctx, line);
            }
            if (value is BindingBase binding && m.Bp != null)
            {
                if (!(obj is BindableObject target))
                    throw Error("cannot bind " + m.Name + " on " + obj.GetType().FullName + ": not a BindableObject", line);
                target.SetBinding(m.Bp, binding);
                return;
            }
            if (value is DynamicResource dyn && m.Bp != null)
            {
                if (!(obj is Element element))
                    throw Error("cannot set DynamicResource " + dyn.Key + " on " + obj.GetType().FullName + ": not an Element", line);
                element.SetDynamicResource(m.Bp, dyn.Key);
                return;
            }
            if (obj is Setter s2 && m.Name == "Value" && value is string str && s2.Property != null)
                value = ConvertString(str, s2.Property.ReturnType, SetterConverterSource(s2, ctx), SetterTargetType(ctx), ctx, line);
            else
                value = ConvertValue(value, m.Type, m.ConverterSource, m.Declarer, ctx, line);
            if (m.Bp != null && obj is BindableObject bo)
                bo.SetValue(m.Bp, value);
            else if (m.Prop != null && m.Prop.GetSetMethod(true) != null)
                m.Prop.SetValue(obj, value);
            else
                throw Error("property " + m.Name + " of " + obj.GetType().FullName + " cannot be set", line);
        }

        MemberInfo SetterConverterSource(Setter setter, Ctx ctx)
        {
            var bp = setter.Property;
            var owner = SetterTargetType(ctx) ?? bp.DeclaringType;
            return FindProperty(owner, bp.PropertyName) ?? (MemberInfo)bp.DeclaringType?.GetMethod("Get" + bp.PropertyName, BindingFlags.Public | BindingFlags.Static);
        }

        static Type SetterTargetType(Ctx ctx)
        {
            for (var f = ctx.Frame; f != null; f = f.Parent)
            {
                if (f.Obj == null)
                    continue;
                var p = f.Obj.GetType().GetProperty("TargetType", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(Type) && !(f.Obj is Setter))
                    return (Type)p.GetValue(f.Obj);
            }
            return null;
        }

        // ---- property elements and content ----

        void ApplyPropertyElement(object obj, XElement pe, Ctx ctx)
        {
            var member = ResolveMember(obj, pe.Name, pe, false);
            if (member.Event != null)
                throw Error("event " + member.Name + " cannot be a property element", pe);
            if (pe.Attributes().Any(a => !a.IsNamespaceDeclaration))
                throw Error("property element " + pe.Name.LocalName + " cannot have attributes", pe);
            var children = pe.Elements().ToList();
            var text = string.Concat(pe.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (children.Count == 0)
            {
                SetMember(obj, member, new Literal(text), ctx, pe);
                return;
            }
            SetOrAdd(obj, member, children, ctx, pe);
        }

        void ApplyContent(object obj, XElement node, List<XElement> children, string text, Ctx ctx)
        {
            if (obj is ResourceDictionary rd && text == null)
            {
                foreach (var child in children)
                {
                    var value = Create(child, ctx, out var key);
                    AddResource(rd, key, Provide(value, rd, null, ctx, child), ctx, child);
                }
                return;
            }
            var cpName = ContentPropertyName(obj.GetType());
            if (cpName != null)
            {
                var member = FindMember(obj.GetType(), cpName);
                if (member == null || member.Event != null)
                    throw Error("content property " + cpName + " not found on " + obj.GetType().FullName, node);
                if (text != null)
                    SetMember(obj, member, new Literal(text), ctx, node);
                else
                    SetOrAdd(obj, member, children, ctx, node);
                return;
            }
            if (text == null && (obj is IList || FindAdd(obj.GetType()) != null))
            {
                foreach (var child in children)
                    AddItem(obj, Provide(Create(child, ctx, out var key), obj, null, ctx, child), key, ctx, child);
                return;
            }
            throw Error("type " + obj.GetType().FullName + " has no content property for " + (text != null ? "text \"" + text + "\"" : "<" + children[0].Name.LocalName + ">"), node);
        }

        static string ContentPropertyName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attr = t.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute");
                if (attr != null)
                    return (string)attr.GetType().GetProperty("Name").GetValue(attr);
            }
            return null;
        }

        void SetOrAdd(object obj, Member m, List<XElement> children, Ctx ctx, XElement node)
        {
            var isCollection = m.Type != typeof(string) && (typeof(IEnumerable).IsAssignableFrom(m.Type));
            if (children.Count == 1)
            {
                var value = Provide(Create(children[0], ctx, out var key), obj, m, ctx, children[0]);
                var itemFits = isCollection && value != null && m.Type.GetInterfaces().Append(m.Type)
                    .Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>) && i.GetGenericArguments()[0].IsInstanceOfType(value));
                if (!isCollection || value == null || m.Type.IsInstanceOfType(value) || (!itemFits && (value is BindingBase || value is DynamicResource || value is string)))
                {
                    SetMember(obj, m, value, ctx, children[0]);
                    return;
                }
                AddItem(GetCollection(obj, m, node), value, key, ctx, children[0]);
                return;
            }
            if (!isCollection)
                throw Error(m.Name + " of " + obj.GetType().FullName + " takes one value, not " + children.Count, node);
            var collection = GetCollection(obj, m, node);
            foreach (var child in children)
                AddItem(collection, Provide(Create(child, ctx, out var key), obj, m, ctx, child), key, ctx, child);
        }

        object GetCollection(object obj, Member m, IXmlLineInfo line)
        {
            object current = m.Prop?.GetGetMethod(true) != null ? m.Prop.GetValue(obj) : (m.Bp != null && obj is BindableObject bo ? bo.GetValue(m.Bp) : null);
            if (current != null)
                return current;
            if (m.Type.IsAbstract || m.Type.IsInterface || m.Type.GetConstructor(Type.EmptyTypes) == null)
                throw Error(m.Name + " of " + obj.GetType().FullName + " is empty and cannot be created", line);
            current = Activator.CreateInstance(m.Type);
            SetMember(obj, m, current, null, line);
            return current;
        }

        void AddItem(object collection, object item, string key, Ctx ctx, IXmlLineInfo line)
        {
            if (collection is ResourceDictionary rd)
            {
                AddResource(rd, key, item, ctx, line);
                return;
            }
            var adds = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Add" && m.GetParameters().Length == 1).ToList();
            var add = adds.FirstOrDefault(m => item != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(item)) ?? FindAdd(collection.GetType());
            if (add != null)
            {
                if (!TryConvertValue(item, add.GetParameters()[0].ParameterType, ctx, line, out var converted))
                    throw Error("cannot add " + (item?.GetType().Name ?? "null") + " to " + collection.GetType().Name, line);
                add.Invoke(collection, new[] { converted });
                return;
            }
            if (collection is IList list)
            {
                list.Add(item);
                return;
            }
            throw Error("cannot add items to " + collection.GetType().FullName, line);
        }

        static MethodInfo FindAdd(Type type)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Add" && m.GetParameters().Length == 1)
                .OrderBy(m => m.GetParameters()[0].ParameterType == typeof(object) ? 1 : 0)
                .FirstOrDefault();
        }

        void AddResource(ResourceDictionary rd, string key, object value, Ctx ctx, IXmlLineInfo line)
        {
            if (key != null)
            {
                rd.Add(key, value);
                return;
            }
            if (value is Style style)
            {
                rd.Add(style);
                return;
            }
            if (value is ResourceDictionary merged)
            {
                rd.MergedDictionaries.Add(merged);
                return;
            }
            throw Error("resource " + (value?.GetType().Name ?? "null") + " has no x:Key", line);
        }

        void LoadSource(ResourceDictionary rd, string source, IXmlLineInfo line)
        {
            var dir = file.Contains("/") ? file.Substring(0, file.LastIndexOf('/') + 1) : "";
            var path = source.StartsWith("/") ? source.Substring(1) : dir + source;
            var parts = new List<string>();
            foreach (var p in path.Split('/'))
            {
                if (p == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (p != "." && p.Length > 0) parts.Add(p);
            }
            path = string.Join("/", parts);
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase))
                       ?? assembly.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/').EndsWith("/" + Path.GetFileName(source), StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw Error("ResourceDictionary Source " + source + " is not an embedded resource", line);
            var doc = ReadResource(assembly, name);
            var cls = (string)doc.Root.Attribute(XName.Get("Class", XUri));
            ResourceDictionary loaded;
            if (!string.IsNullOrEmpty(cls))
                loaded = (ResourceDictionary)Activator.CreateInstance(assembly.GetType(cls, true));
            else
            {
                loaded = new ResourceDictionary();
                new XamlLoader(name, assembly, loaded).LoadRoot(doc.Root);
            }
            rd.MergedDictionaries.Add(loaded);
        }

        // ---- markup extensions ----

        object EvalMarkup(MarkupNode m, Ctx ctx, XElement node, object targetObj, Member targetMember)
        {
            var nsUri = NamespaceOf(node, m.Prefix);
            if (nsUri == null)
                throw Error("undeclared xmlns prefix " + m.Prefix + " in markup extension " + m, node);
            if (nsUri == XUri || nsUri == X2006Uri)
            {
                var arg = m.Positional.Count > 0 ? m.Positional[0] as string : null;
                switch (m.Name)
                {
                    case "Null":
                        return null;
                    case "Reference":
                    {
                        var name = arg ?? m.Named.FirstOrDefault(n => n.Key == "Name").Value as string;
                        var found = ctx.Names.Find(name);
                        if (found == null)
                            throw new DeferException();
                        return found;
                    }
                    case "Static":
                    {
                        var member = arg ?? m.Named.FirstOrDefault(n => n.Key == "Member").Value as string;
                        var dot = member?.LastIndexOf('.') ?? -1;
                        if (dot <= 0)
                            throw Error("x:Static needs Type.Member, got " + member, node);
                        return XamlServiceProvider.GetStaticMember(ResolveTypeName(member.Substring(0, dot), node), member.Substring(dot + 1), member);
                    }
                    case "Type":
                        return ResolveTypeName(arg ?? m.Named.FirstOrDefault(n => n.Key == "TypeName").Value as string, node);
                }
            }
            var type = ResolveType(nsUri, m.Name, null, node, markup: true);
            object instance;
            var named = m.Named;
            if (m.Positional.Count == 0)
                instance = CreateDefault(type, node);
            else
            {
                var cp = ContentPropertyName(type);
                if (m.Positional.Count == 1 && cp != null)
                {
                    instance = CreateDefault(type, node);
                    named = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(cp, m.Positional[0]) };
                    named.AddRange(m.Named);
                }
                else
                {
                    var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == m.Positional.Count);
                    if (ctor == null)
                        throw Error("markup extension " + type.FullName + " takes no " + m.Positional.Count + " positional arguments", node);
                    var ps = ctor.GetParameters();
                    var values = new object[ps.Length];
                    for (var i = 0; i < ps.Length; i++)
                    {
                        var v = m.Positional[i] is MarkupNode mn ? EvalMarkup(mn, ctx, node, null, null) : m.Positional[i];
                        values[i] = ConvertValue(v, ps[i].ParameterType, null, null, ctx, node);
                    }
                    instance = ctor.Invoke(values);
                }
            }
            var inner = ctx.Push(instance, node);
            foreach (var pair in named)
            {
                var member = FindMember(type, pair.Key);
                if (member == null || member.Event != null)
                    throw Error("markup extension " + type.FullName + " has no property " + pair.Key, node);
                var value = pair.Value is MarkupNode nested ? EvalMarkup(nested, inner, node, instance, member) : new Literal((string)pair.Value);
                SetMember(instance, member, value, inner, node);
            }
            return Provide(instance, targetObj, targetMember, ctx, node);
        }

        object CreateDefault(Type type, IXmlLineInfo line)
        {
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (ctor == null && !type.IsValueType)
                throw Error("type " + type.FullName + " has no parameterless constructor", line);
            return ctor != null ? ctor.Invoke(null) : Activator.CreateInstance(type);
        }

        object Provide(object value, object targetObj, Member member, Ctx ctx, IXmlLineInfo line)
        {
            if (value is IMarkupExtension me)
                return me.ProvideValue(new XamlServiceProvider(this, ctx, line as XElement ?? (line as XAttribute)?.Parent, targetObj, member, line));
            return value;
        }

        internal object FindResource(string key, Ctx ctx, IXmlLineInfo line)
        {
            for (var f = ctx.Frame; f != null; f = f.Parent)
            {
                if (f.Obj is ResourceDictionary rd)
                {
                    if (rd.TryGetValue(key, out var v))
                        return v;
                    continue;
                }
                if (f.Obj == null || f.Obj is Setter)
                    continue;
                var p = f.Obj.GetType().GetProperty("Resources", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && typeof(ResourceDictionary).IsAssignableFrom(p.PropertyType) && p.GetValue(f.Obj) is ResourceDictionary res && res.TryGetValue(key, out var rv))
                    return rv;
            }
            var app = Application.Current?.Resources;
            if (app != null && app.TryGetValue(key, out var av))
                return av;
            throw Error("StaticResource not found for key " + key, line);
        }

        internal object FindName(string name, Ctx ctx) => ctx.Names.Find(name);

        // ---- OnPlatform ----

        object EvalOnPlatform(XElement node, Type t, Ctx ctx)
        {
            var platform = Device.RuntimePlatform;
            object chosen = null;
            XObject chosenAt = node;
            var found = false;
            foreach (var a in node.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
            {
                if (a.Name.LocalName == platform || (!found && a.Name.LocalName == "Default"))
                {
                    chosen = a.Value;
                    chosenAt = a;
                    found = a.Name.LocalName == platform;
                    if (found)
                        break;
                }
                else if (!new[] { "iOS", "Android", "WinPhone", "UWP", "macOS", "GTK", "Tizen", "WPF", "Default" }.Contains(a.Name.LocalName))
                    throw Error("OnPlatform has no attribute " + a.Name.LocalName, a);
            }
            foreach (var on in node.Elements())
            {
                if (on.Name.LocalName == "OnPlatform.Platforms")
                    continue;
                if (on.Name.LocalName != "On")
                    throw Error("OnPlatform takes <On> children, not <" + on.Name.LocalName + ">", on);
            }
            var ons = node.Elements().Where(e => e.Name.LocalName == "On").Concat(node.Elements().Where(e => e.Name.LocalName == "OnPlatform.Platforms").Elements());
            if (!found)
            {
                foreach (var on in ons)
                {
                    var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                    if (!platforms.Contains(platform))
                        continue;
                    var va = on.Attribute("Value");
                    if (va != null)
                    {
                        chosen = va.Value;
                        chosenAt = va;
                    }
                    else
                    {
                        var ve = on.Elements().FirstOrDefault(e => e.Name.LocalName == "On.Value");
                        chosen = ve == null ? null : (object)ve.Elements().FirstOrDefault() ?? ve.Value.Trim();
                        chosenAt = ve;
                    }
                    found = true;
                    break;
                }
            }
            if (chosen == null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            var line = (IXmlLineInfo)chosenAt;
            object value;
            if (chosen is XElement ce)
                value = Provide(Create(ce, ctx, out _), null, null, ctx, ce);
            else if (MarkupParser.IsMarkup((string)chosen))
                value = EvalMarkup(MarkupParser.Parse((string)chosen), ctx, node, null, null);
            else
                return ConvertString(MarkupParser.Unescape((string)chosen), t, null, null, ctx, line);
            return ConvertValue(value, t, null, null, ctx, line);
        }

        // ---- conversion ----

        bool TryConvertValue(object value, Type type, Ctx ctx, IXmlLineInfo line, out object result)
        {
            try
            {
                result = ConvertValue(value, type, null, null, ctx, line);
                return true;
            }
            catch (XamlParseException)
            {
                result = null;
                return false;
            }
        }

        internal object ConvertValue(object value, Type type, MemberInfo converterSource, Type declarer, Ctx ctx, IXmlLineInfo line)
        {
            if (value is Literal lit)
                value = lit.Text;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (value is string s)
                return ConvertString(s, type, converterSource, declarer, ctx, line);
            if (TypeConversion.TryConvert(value, type, out var result))
                return result;
            throw Error("cannot convert " + value.GetType().FullName + " to " + type.FullName, line);
        }

        internal object ConvertString(string s, Type type, MemberInfo converterSource, Type declarer, Ctx ctx, IXmlLineInfo line)
        {
            if (type == typeof(string) || type == typeof(object))
                return s;
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return string.IsNullOrEmpty(s) ? null : ConvertString(s, underlying, converterSource, declarer, ctx, line);
            if (type == typeof(Type))
                return ResolveTypeName(s, ElementOf(line));
            if (type == typeof(BindableProperty))
                return ResolveBindablePropertyName(s, ctx, line);
            // Any double or float target takes a NamedSize name such as Large here, not only font
            // sizes as in Xamarin.Forms, where only the font-size converter does this; when the
            // declaring type is unknown, Label is used to look up the size.
            if ((type == typeof(double) || type == typeof(float)) && !string.IsNullOrEmpty(s) && char.IsLetter(s.Trim()[0])
                && Enum.TryParse<NamedSize>(s.Trim(), out var named))
            {
                var size = Device.GetNamedSize(named, declarer ?? typeof(Label));
                return type == typeof(float) ? (object)(float)size : size;
            }
            var converterType = converterSource != null ? TypeConversion.TypeConverterOf(converterSource) : null;
            if (converterType != null)
            {
                var converter = Activator.CreateInstance(converterType);
                var method = converterType.GetMethod("ConvertFromInvariantString", new[] { typeof(string) });
                if (method == null)
                    throw Error("type converter " + converterType.FullName + " has no ConvertFromInvariantString", line);
                return ConvertValue(method.Invoke(converter, new object[] { s }), type, null, null, ctx, line);
            }
            if (type.IsEnum)
            {
                try
                {
                    return Enum.Parse(type, s.Replace('|', ','), true);
                }
                catch (ArgumentException)
                {
                    throw Error("'" + s + "' is not a value of " + type.FullName, line);
                }
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                try
                {
                    return Convert.ChangeType(s.Trim(), type, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    throw Error("'" + s + "' is not a " + type.Name, line);
                }
            }
            if (type.IsAssignableFrom(typeof(List<string>)))
                return s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            var staticMember = (MemberInfo)type.GetField(s.Trim(), BindingFlags.Public | BindingFlags.Static)
                               ?? type.GetProperty(s.Trim(), BindingFlags.Public | BindingFlags.Static);
            if (staticMember is FieldInfo sf && type.IsAssignableFrom(sf.FieldType))
                return sf.GetValue(null);
            if (staticMember is PropertyInfo sp && type.IsAssignableFrom(sp.PropertyType))
                return sp.GetValue(null);
            if (TypeConversion.TryConvert(s, type, out var converted) && converted != null)
                return converted;
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null && type.IsAssignableFrom(parse.ReturnType))
                return parse.Invoke(null, new object[] { s });
            throw Error("cannot convert '" + s + "' to " + type.FullName, line);
        }

        static string NamespaceOf(XElement node, string prefix)
        {
            return string.IsNullOrEmpty(prefix) ? node.GetDefaultNamespace().NamespaceName : node.GetNamespaceOfPrefix(prefix)?.NamespaceName;
        }

        static XElement ElementOf(IXmlLineInfo line) => line as XElement ?? (line as XAttribute)?.Parent;

        BindableProperty ResolveBindablePropertyName(string s, Ctx ctx, IXmlLineInfo line)
        {
            var node = ElementOf(line);
            var dot = s.LastIndexOf('.');
            Type owner;
            string name;
            if (dot > 0)
            {
                owner = ResolveTypeName(s.Substring(0, dot), node);
                name = s.Substring(dot + 1);
            }
            else
            {
                owner = SetterTargetType(ctx);
                name = s;
                if (owner == null)
                    throw Error("cannot resolve property " + s + ": no TargetType around it", line);
            }
            var bp = FindBindableProperty(owner, name);
            if (bp == null)
                throw Error("no bindable property " + name + " on " + owner.FullName, line);
            return bp;
        }

        // ---- types ----

        internal Type ResolveTypeName(string qualified, XElement node)
        {
            if (string.IsNullOrWhiteSpace(qualified))
                throw Error("empty type name", node);
            qualified = qualified.Trim();
            var colon = qualified.IndexOf(':');
            var prefix = colon < 0 ? null : qualified.Substring(0, colon);
            var name = colon < 0 ? qualified : qualified.Substring(colon + 1);
            var nsUri = NamespaceOf(node, prefix);
            if (nsUri == null)
                throw Error("undeclared xmlns prefix " + prefix + " in type name " + qualified, node);
            return ResolveType(nsUri, name, null, node);
        }

        Type ResolveElementType(XElement node, bool markup)
        {
            var typeArgs = (string)node.Attribute(XName.Get("TypeArguments", XUri)) ?? (string)node.Attribute(XName.Get("TypeArguments", X2006Uri));
            Type[] args = null;
            if (!string.IsNullOrWhiteSpace(typeArgs))
                args = typeArgs.Split(',').Select(a => ResolveTypeName(a, node)).ToArray();
            return ResolveType(node.Name.NamespaceName, node.Name.LocalName, args, node, markup);
        }

        internal Type ResolveType(string nsUri, string name, Type[] typeArgs, XElement context, bool markup = false)
        {
            if (nsUri == XUri || nsUri == X2006Uri)
            {
                if (typeArgs == null && xTypes.TryGetValue(name, out var xt))
                    return xt;
            }
            var namespaces = ClrNamespaces(nsUri);
            if (namespaces == null)
                throw Error("unknown xmlns " + nsUri + " for " + name, context);
            var arity = typeArgs == null ? "" : "`" + typeArgs.Length;
            var names = markup ? new[] { name + "Extension", name } : new[] { name, name + "Extension" };
            foreach (var n in names)
                foreach (var ns in namespaces)
                {
                    var t = FindType(ns + "." + n + arity, AssemblyHint(nsUri));
                    if (t != null)
                        return typeArgs == null ? t : t.MakeGenericType(typeArgs);
                }
            throw Error("type " + name + arity + " not found in xmlns " + nsUri + " (looked in " + string.Join(", ", namespaces) + " across the loaded assemblies)", context);
        }

        static string[] ClrNamespaces(string nsUri)
        {
            if (nsUri == FormsUri)
                return new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml" };
            if (nsUri == XUri || nsUri == X2006Uri)
                return new[] { "Xamarin.Forms.Xaml", "System" };
            string clr = null;
            if (nsUri.StartsWith("clr-namespace:", StringComparison.Ordinal))
                clr = nsUri.Substring("clr-namespace:".Length);
            else if (nsUri.StartsWith("using:", StringComparison.Ordinal))
                clr = nsUri.Substring("using:".Length);
            if (clr == null)
                return null;
            var semi = clr.IndexOf(';');
            return new[] { (semi < 0 ? clr : clr.Substring(0, semi)).Trim() };
        }

        static string AssemblyHint(string nsUri)
        {
            var i = nsUri.IndexOf("assembly=", StringComparison.Ordinal);
            return i < 0 ? null : nsUri.Substring(i + "assembly=".Length).Split(';')[0].Trim();
        }

        static readonly ConcurrentDictionary<string, bool> typeMisses = CreateMisses();

        static ConcurrentDictionary<string, bool> CreateMisses()
        {
            var misses = new ConcurrentDictionary<string, bool>();
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => misses.Clear();
            return misses;
        }

        Type FindType(string fullName, string assemblyHint)
        {
            if (typeCache.TryGetValue(fullName, out var cached))
                return cached;
            if (typeMisses.ContainsKey(fullName) && referencesLoaded.ContainsKey(assembly))
                return null;
            var t = Scan(fullName);
            if (t == null)
            {
                LoadReferences(assembly);
                if (assemblyHint != null)
                {
                    try { Assembly.Load(new AssemblyName(assemblyHint)); } catch (Exception) { }
                }
                t = Scan(fullName);
            }
            if (t != null)
                typeCache[fullName] = t;
            else
                typeMisses[fullName] = true;
            return t;
        }

        static Type Scan(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic)
                    continue;
                var t = asm.GetType(fullName, false);
                if (t != null)
                    return t;
            }
            return null;
        }

        static void LoadReferences(Assembly asm)
        {
            if (!referencesLoaded.TryAdd(asm, true))
                return;
            foreach (var r in asm.GetReferencedAssemblies())
            {
                try
                {
                    LoadReferences(Assembly.Load(r));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
