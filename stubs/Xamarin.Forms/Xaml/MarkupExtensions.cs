// Stands in for Xamarin.Forms (XAML): the markup extension interfaces and the built-in markup extensions.
using System;
using System.Globalization;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    public interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    public interface IReferenceProvider
    {
        object FindByName(string name);
    }

    public interface IXmlLineInfoProvider
    {
        IXmlLineInfo XmlLineInfo { get; }
    }

    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
            {
                UpdateSourceEventName = UpdateSourceEventName,
                TargetNullValue = TargetNullValue,
                FallbackValue = FallbackValue
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Path))]
    public sealed class TemplateBindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new TemplateBinding(Path, Mode, Converter, ConverterParameter, StringFormat);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null)
                throw new XamlParseException("StaticResource: no Key given", null, (serviceProvider?.GetService(typeof(IXmlLineInfoProvider)) as IXmlLineInfoProvider)?.XmlLineInfo);
            if (serviceProvider?.GetService(typeof(XamlServiceProvider)) is XamlServiceProvider xsp)
                return xsp.FindResource(Key);
            var resources = Application.Current?.Resources;
            if (resources != null && resources.TryGetValue(Key, out var value))
                return value;
            throw new XamlParseException("StaticResource not found for key " + Key);
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }

        public DynamicResource ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null)
                throw new XamlParseException("DynamicResource: no Key given");
            return new DynamicResource(Key);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Member))]
    public sealed class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var resolver = serviceProvider?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
            var dot = Member?.LastIndexOf('.') ?? -1;
            if (resolver == null || dot <= 0)
                throw new XamlParseException("x:Static: cannot resolve member " + Member);
            var type = resolver.Resolve(Member.Substring(0, dot), serviceProvider);
            return XamlServiceProvider.GetStaticMember(type, Member.Substring(dot + 1), Member);
        }
    }

    [ContentProperty(nameof(Name))]
    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider?.GetService(typeof(IReferenceProvider)) is IReferenceProvider provider)
            {
                var value = provider.FindByName(Name);
                if (value != null)
                    return value;
            }
            throw new XamlParseException("x:Reference: no element named " + Name);
        }
    }

    [ContentProperty(nameof(TypeName))]
    public sealed class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }

        public Type ProvideValue(IServiceProvider serviceProvider)
        {
            // A null provider or one without a type resolver raises XamlParseException in this
            // stub, where Xamarin.Forms throws ArgumentNullException or ArgumentException, and an
            // empty TypeName is passed on to the resolver instead of raising
            // InvalidOperationException.
            if (!(serviceProvider?.GetService(typeof(IXamlTypeResolver)) is IXamlTypeResolver resolver))
                throw new XamlParseException("x:Type: no type resolver for " + TypeName);
            return resolver.Resolve(TypeName, serviceProvider);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    public sealed class OnPlatformExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object WinPhone { get; set; }
        public object UWP { get; set; }
        public object macOS { get; set; }
        public object GTK { get; set; }
        public object Tizen { get; set; }
        public object WPF { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            object value;
            switch (Device.RuntimePlatform)
            {
                case Device.Android: value = Android ?? Default; break;
                case Device.iOS: value = iOS ?? Default; break;
                case Device.UWP: value = UWP ?? WinPhone ?? Default; break;
                case Device.macOS: value = macOS ?? Default; break;
                case Device.GTK: value = GTK ?? Default; break;
                case Device.Tizen: value = Tizen ?? Default; break;
                case Device.WPF: value = WPF ?? Default; break;
                default: value = Default; break;
            }
            var xsp = serviceProvider?.GetService(typeof(XamlServiceProvider)) as XamlServiceProvider;
            var targetType = xsp?.TargetType ?? typeof(object);
            if (Converter != null)
                return Converter.Convert(value, targetType, ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == null)
                return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            return xsp != null ? xsp.ConvertTo(value, targetType) : value;
        }
    }
}
