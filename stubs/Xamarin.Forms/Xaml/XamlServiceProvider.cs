// Stands in for Xamarin.Forms (XAML): the service provider handed to markup extensions by the XAML loader.
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed class XamlServiceProvider : IServiceProvider, IProvideValueTarget, IXamlTypeResolver, IRootObjectProvider, IReferenceProvider, IXmlLineInfoProvider
    {
        readonly XamlLoader loader;
        readonly XamlLoader.Ctx ctx;
        readonly XElement node;
        readonly XamlLoader.Member member;

        public XamlServiceProvider(XamlLoader loader, XamlLoader.Ctx ctx, XElement node, object target, XamlLoader.Member member, IXmlLineInfo line)
        {
            this.loader = loader;
            this.ctx = ctx;
            this.node = node;
            this.member = member;
            TargetObject = target;
            XmlLineInfo = line;
        }

        public object TargetObject { get; }
        public object TargetProperty => member?.Target;
        public Type TargetType => member?.Type;
        public IXmlLineInfo XmlLineInfo { get; }

        public object RootObject
        {
            get
            {
                var f = ctx.Frame;
                while (f?.Parent != null)
                    f = f.Parent;
                return f?.Obj;
            }
        }

        /// <summary>
        /// In this stub any requested type this object implements, even object itself, gives back
        /// this same instance, and any other type gives null. Xamarin.Forms' own
        /// XamlServiceProvider instead looks the type up among services registered through its Add
        /// method and returns the object registered for it.
        /// </summary>
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => loader.ResolveTypeName(qualifiedTypeName, node);

        public bool TryResolve(string qualifiedTypeName, out Type type)
        {
            try
            {
                type = loader.ResolveTypeName(qualifiedTypeName, node);
                return true;
            }
            catch (XamlParseException)
            {
                type = null;
                return false;
            }
        }

        public object FindByName(string name) => loader.FindName(name, ctx);

        public object FindResource(string key) => loader.FindResource(key, ctx, XmlLineInfo);

        public object ConvertTo(object value, Type type) => loader.ConvertValue(value, type, member?.ConverterSource, member?.Declarer, ctx, XmlLineInfo);

        internal static object GetStaticMember(Type type, string name, string text)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var prop = type.GetProperty(name, flags);
            if (prop != null)
                return prop.GetValue(null);
            throw new XamlParseException("x:Static: no static field or property " + name + " on " + type.FullName + " (" + text + ")");
        }
    }
}
