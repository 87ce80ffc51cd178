// Stand-in for Xamarin.Forms (not served): Binding, MultiBinding, TemplateBinding and the expressions that
// follow INotifyPropertyChanged / INotifyCollectionChanged along a dotted/indexer path.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        internal BindingBase() { }
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        internal abstract BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property, int layer);

        internal object Format(object value)
        {
            if (value == null) return TargetNullValue;
            if (!string.IsNullOrEmpty(StringFormat)) return string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            return value;
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public static readonly object DoNothing = new object();

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string UpdateSourceEventName { get; set; }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property, int layer)
            => new PathBindingExpression(this, target, property, layer, Path, Converter, ConverterParameter, false, Source);
    }

    public sealed class TemplateBinding : BindingBase
    {
        public TemplateBinding() { }

        public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property, int layer)
            => new PathBindingExpression(this, target, property, layer, Path, Converter, ConverterParameter, true, null);
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property, int layer)
            => new MultiBindingExpression(this, target, property, layer);
    }

    internal abstract class BindingExpressionBase
    {
        protected BindingExpressionBase(BindingBase binding, BindableObject target, BindableProperty property, int layer)
        {
            Binding = binding; Target = target; Property = property; Layer = layer;
        }

        public readonly BindingBase Binding;
        protected readonly BindableObject Target;
        protected readonly BindableProperty Property;
        protected readonly int Layer;
        protected bool UpdatingTarget, UpdatingSource;

        public BindingMode Mode => Binding.Mode == BindingMode.Default ? Property.DefaultBindingMode : Binding.Mode;
        public virtual bool UsesContext => true;
        public virtual bool UsesTemplate => false;
        public abstract void Apply();
        public abstract void Unapply();
        public virtual void OnTargetChanged() { }

        protected object ContextSource()
            => Property == BindableObject.BindingContextProperty ? Target.InheritedBindingContext : Target.BindingContext;

        protected void SetTarget(object value)
        {
            if (value == Forms.Binding.DoNothing) return;
            UpdatingTarget = true;
            try { Target.SetValueFromBinding(Property, value, Layer); }
            finally { UpdatingTarget = false; }
        }

        protected object Fallback() => Binding.FallbackValue ?? BindableProperty.UnsetValue;
    }

    internal sealed class PathBindingExpression : BindingExpressionBase
    {
        readonly PathObserver observer;
        readonly IValueConverter converter;
        readonly object converterParameter;
        readonly bool template;
        readonly object source;

        public PathBindingExpression(BindingBase binding, BindableObject target, BindableProperty property, int layer, string path,
            IValueConverter converter, object converterParameter, bool template, object source) : base(binding, target, property, layer)
        {
            this.converter = converter;
            this.converterParameter = converterParameter;
            this.template = template;
            this.source = source;
            observer = new PathObserver(path, OnSourceChanged);
        }

        public override bool UsesContext => source == null && !template;
        public override bool UsesTemplate => template;

        object CurrentSource()
        {
            if (source != null) return source;
            if (template) return TemplateSource(Target as Element);
            return ContextSource();
        }

        static object TemplateSource(Element element)
        {
            Element fallback = null;
            for (var e = element; e != null; e = e.Parent)
            {
                if (e.TemplateOwner != null) return e.TemplateOwner;
                if (fallback == null && e != element && (e is TemplatedPage || e is TemplatedView)) fallback = e;
            }
            return fallback;
        }

        public override void Apply()
        {
            var mode = Mode;
            observer.Listen = mode == BindingMode.OneWay || mode == BindingMode.TwoWay;
            observer.SetSource(CurrentSource());
            if (mode == BindingMode.OneWayToSource) { OnTargetChanged(); return; }
            Refresh();
        }

        void Refresh()
        {
            object value;
            if (!observer.TryGetValue(out value)) { SetTarget(Fallback()); return; }
            if (converter != null) value = converter.Convert(value, Property.ReturnType, converterParameter, CultureInfo.CurrentUICulture);
            if (value == Forms.Binding.DoNothing) return;
            if (value == BindableProperty.UnsetValue) { SetTarget(Fallback()); return; }
            SetTarget(Binding.Format(value));
        }

        void OnSourceChanged()
        {
            if (UpdatingSource) return;
            if (Mode == BindingMode.OneTime || Mode == BindingMode.OneWayToSource) return;
            Refresh();
        }

        public override void OnTargetChanged()
        {
            if (UpdatingTarget) return;
            var value = Target.GetValue(Property);
            if (converter != null)
            {
                value = converter.ConvertBack(value, observer.LeafType ?? typeof(object), converterParameter, CultureInfo.CurrentUICulture);
                if (value == Forms.Binding.DoNothing || value == BindableProperty.UnsetValue) return;
            }
            UpdatingSource = true;
            try { observer.TrySetValue(value); }
            finally { UpdatingSource = false; }
        }

        public override void Unapply() => observer.SetSource(null);
    }

    internal sealed class MultiBindingExpression : BindingExpressionBase
    {
        readonly MultiBinding multi;
        readonly List<(Binding binding, PathObserver observer)> parts = new List<(Binding, PathObserver)>();

        public MultiBindingExpression(MultiBinding binding, BindableObject target, BindableProperty property, int layer) : base(binding, target, property, layer)
        {
            multi = binding;
            foreach (var b in binding.Bindings)
            {
                // Any child that is not a plain Binding, including a nested MultiBinding, throws
                // NotSupportedException in this stub, unlike Xamarin.Forms, which accepts nested
                // MultiBinding objects among the children.
                var child = b as Binding ?? throw new NotSupportedException("MultiBinding holds Binding children only");
                parts.Add((child, new PathObserver(child.Path, Refresh)));
            }
        }

        public override void Apply()
        {
            var context = ContextSource();
            foreach (var p in parts) { p.observer.Listen = Mode != BindingMode.OneTime; p.observer.SetSource(p.binding.Source ?? context); }
            Refresh();
        }

        void Refresh()
        {
            var values = new object[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                var (b, o) = parts[i];
                if (!o.TryGetValue(out var v)) v = b.FallbackValue;
                else
                {
                    if (b.Converter != null) v = b.Converter.Convert(v, typeof(object), b.ConverterParameter, CultureInfo.CurrentUICulture);
                    if (v != null && !string.IsNullOrEmpty(b.StringFormat)) v = string.Format(CultureInfo.CurrentCulture, b.StringFormat, v);
                }
                values[i] = v;
            }
            object result;
            if (multi.Converter != null)
            {
                result = multi.Converter.Convert(values, Property.ReturnType, multi.ConverterParameter, CultureInfo.CurrentUICulture);
                if (result == Forms.Binding.DoNothing) return;
                if (result == BindableProperty.UnsetValue) { SetTarget(Fallback()); return; }
                SetTarget(multi.Format(result));
            }
            else if (!string.IsNullOrEmpty(multi.StringFormat))
                SetTarget(string.Format(CultureInfo.CurrentCulture, multi.StringFormat, values.Select(v => v == BindableProperty.UnsetValue ? null : v).ToArray()));
            else SetTarget(Fallback());
        }

        public override void Unapply() { foreach (var p in parts) p.observer.SetSource(null); }
    }

    // Watches a binding path ("A.B[2].C", "[key]", ".") from a source object.
    internal sealed class PathObserver
    {
        struct Step { public string Name; public string Index; }

        readonly Step[] steps;
        readonly Action changed;
        readonly List<Action> unsubscribe = new List<Action>();
        object source;
        bool hasSource;
        public bool Listen = true;
        public Type LeafType { get; private set; }

        public PathObserver(string path, Action changed)
        {
            this.changed = changed;
            steps = Parse(path);
        }

        static Step[] Parse(string path)
        {
            var list = new List<Step>();
            if (string.IsNullOrWhiteSpace(path)) return list.ToArray();
            path = path.Trim();
            if (path == ".") return list.ToArray();
            foreach (var raw in path.Split('.'))
            {
                var part = raw.Trim();
                if (part.Length == 0) continue;
                int b = part.IndexOf('[');
                if (b < 0) { list.Add(new Step { Name = part }); continue; }
                if (b > 0) list.Add(new Step { Name = part.Substring(0, b) });
                while (b >= 0)
                {
                    int e = part.IndexOf(']', b);
                    list.Add(new Step { Index = part.Substring(b + 1, e - b - 1).Trim() });
                    b = part.IndexOf('[', e);
                }
            }
            return list.ToArray();
        }

        public void SetSource(object newSource)
        {
            Detach();
            source = newSource;
            hasSource = newSource != null;
        }

        void Detach()
        {
            foreach (var u in unsubscribe) u();
            unsubscribe.Clear();
        }

        void Subscribe(object obj, Step step)
        {
            if (!Listen) return;
            if (obj is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler h = (s, e) =>
                {
                    var n = e.PropertyName;
                    if (string.IsNullOrEmpty(n) || (step.Name != null && n == step.Name) ||
                        (step.Index != null && (n == "Item" || n == "Item[]" || n == "Item[" + step.Index + "]")))
                        changed();
                };
                npc.PropertyChanged += h;
                unsubscribe.Add(() => npc.PropertyChanged -= h);
            }
            if (step.Index != null && obj is INotifyCollectionChanged ncc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => changed();
                ncc.CollectionChanged += h;
                unsubscribe.Add(() => ncc.CollectionChanged -= h);
            }
        }

        public bool TryGetValue(out object value)
        {
            Detach();
            value = source;
            if (!hasSource) return false;
            for (int i = 0; i < steps.Length; i++)
            {
                if (value == null) return false;
                Subscribe(value, steps[i]);
                if (!TryStep(value, steps[i], out value, out var type)) return false;
                if (i == steps.Length - 1) LeafType = type;
            }
            return true;
        }

        public bool TrySetValue(object value)
        {
            if (!hasSource || steps.Length == 0) return false;
            object obj = source;
            for (int i = 0; i < steps.Length - 1; i++)
                if (obj == null || !TryStep(obj, steps[i], out obj, out _)) return false;
            if (obj == null) return false;
            var last = steps[steps.Length - 1];
            try
            {
                if (last.Name != null)
                {
                    var prop = FindProperty(obj.GetType(), last.Name);
                    if (prop == null || !prop.CanWrite) return false;
                    if (!Internals.TypeConversion.TryConvert(value, prop.PropertyType, out var converted)) return false;
                    prop.SetValue(obj, converted);
                    return true;
                }
                if (obj is IList list && int.TryParse(last.Index, out int idx)) { list[idx] = value; return true; }
                if (obj is IDictionary dict) { dict[last.Index] = value; return true; }
                var indexer = FindIndexer(obj.GetType(), out var keyType);
                if (indexer == null || !Internals.TypeConversion.TryConvert(last.Index, keyType, out var key)) return false;
                Internals.TypeConversion.TryConvert(value, indexer.PropertyType, out var v2);
                indexer.SetValue(obj, v2, new[] { key });
                return true;
            }
            catch (Exception) { return false; }
        }

        static bool TryStep(object obj, Step step, out object value, out Type type)
        {
            value = null; type = null;
            try
            {
                if (step.Name != null)
                {
                    var prop = FindProperty(obj.GetType(), step.Name);
                    if (prop == null || !prop.CanRead) return false;
                    value = prop.GetValue(obj);
                    type = prop.PropertyType;
                    return true;
                }
                if (obj is Array array && int.TryParse(step.Index, out int ai)) { if (ai < 0 || ai >= array.Length) return false; value = array.GetValue(ai); return true; }
                if (obj is IList list && int.TryParse(step.Index, out int li)) { if (li < 0 || li >= list.Count) return false; value = list[li]; return true; }
                var indexer = FindIndexer(obj.GetType(), out var keyType);
                if (indexer != null && Internals.TypeConversion.TryConvert(step.Index, keyType, out var key))
                {
                    if (obj is IDictionary dict && !dict.Contains(key)) return false;
                    value = indexer.GetValue(obj, new[] { key });
                    type = indexer.PropertyType;
                    return true;
                }
                if (obj is IDictionary d2 && d2.Contains(step.Index)) { value = d2[step.Index]; return true; }
            }
            catch (Exception) { }
            return false;
        }

        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> props = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        static PropertyInfo FindProperty(Type type, string name)
            => props.GetOrAdd((type, name), k =>
            {
                for (var t = k.Item1; t != null; t = t.BaseType)
                {
                    var p = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == k.Item2 && x.GetIndexParameters().Length == 0);
                    if (p != null) return p;
                }
                foreach (var i in k.Item1.GetInterfaces())
                {
                    var p = i.GetProperty(k.Item2);
                    if (p != null) return p;
                }
                return null;
            });

        static PropertyInfo FindIndexer(Type type, out Type keyType)
        {
            keyType = null;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length == 1) { keyType = ps[0].ParameterType; if (keyType == typeof(string) || keyType == typeof(int)) return p; }
            }
            return keyType == null ? null : type.GetProperties().First(p => p.GetIndexParameters().Length == 1);
        }
    }
}
