// Stand-in for Xamarin.Forms (not served): BindableProperty and BindableObject, the property engine
// (value layers trigger > local > inherited > style > default, coerce/validate/changing/changed, bindings).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; }
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate TPropertyType CoerceValueDelegate<TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate TPropertyType CreateDefaultValueDelegate<in TDeclarer, out TPropertyType>(TDeclarer bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);

        public static readonly object UnsetValue = new object();

        internal readonly ValidateValueDelegate Validate;
        internal readonly BindingPropertyChangedDelegate Changed;
        internal readonly BindingPropertyChangingDelegate Changing;
        internal readonly CoerceValueDelegate Coerce;
        internal readonly CreateDefaultValueDelegate DefaultValueCreator;

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly, bool isAttached)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null) throw new ArgumentNullException(nameof(returnType));
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            // When a non-null default is not an instance of returnType, this stub tries
            // TypeConversion.TryConvert and keeps the mismatched default unchanged if that fails,
            // whereas Xamarin.Forms throws an ArgumentException for such a default.
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && TypeConversion.TryConvert(defaultValue, returnType, out var converted))
                defaultValue = converted;
            DefaultValue = defaultValue;
            // A defaultBindingMode that is not one of the defined BindingMode members is stored as
            // given here, whereas Xamarin.Forms rejects it with an ArgumentException.
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            Validate = validateValue;
            Changed = propertyChanged;
            Changing = propertyChanging;
            Coerce = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached { get; }

        public override string ToString() => PropertyName;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        [Obsolete("Create<> (generic) is obsolete as of version 2.1.0 and should not be used. Please use Create(string, Type, Type, object) instead.")]
        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate<TPropertyType> validateValue = null,
            BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null, BindingPropertyChangingDelegate<TPropertyType> propertyChanging = null,
            CoerceValueDelegate<TPropertyType> coerceValue = null, CreateDefaultValueDelegate<TDeclarer, TPropertyType> defaultValueCreator = null)
            where TDeclarer : BindableObject
        {
            if (getter == null) throw new ArgumentNullException(nameof(getter));
            Expression body = getter.Body;
            while (body is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked)) body = u.Operand;
            if (!(body is MemberExpression member) || !(member.Member is PropertyInfo))
                throw new ArgumentException("getter must be a MemberExpression to a property", nameof(getter));
            return new BindableProperty(member.Member.Name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode,
                validateValue == null ? null : (ValidateValueDelegate)((b, v) => validateValue(b, (TPropertyType)v)),
                propertyChanged == null ? null : (BindingPropertyChangedDelegate)((b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n)),
                propertyChanging == null ? null : (BindingPropertyChangingDelegate)((b, o, n) => propertyChanging(b, (TPropertyType)o, (TPropertyType)n)),
                coerceValue == null ? null : (CoerceValueDelegate)((b, v) => coerceValue(b, (TPropertyType)v)),
                defaultValueCreator == null ? null : (CreateDefaultValueDelegate)(b => defaultValueCreator((TDeclarer)b)),
                false, false);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        internal const int TriggerLayer = 0, LocalLayer = 1, InheritedLayer = 2, StyleLayer = 3;

        internal sealed class Slot
        {
            public readonly object[] Values = new object[4];
            public readonly bool[] Set = new bool[4];
            public object Default;
            public bool HasDefault;
            public object Effective;
            public BindingExpressionBase Binding;
            public BindingExpressionBase StyleBinding;
            public string DynamicKey;
            public string StyleDynamicKey;
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal IEnumerable<BindableProperty> SetProperties => slots.Keys.ToList();

        Slot GetSlot(BindableProperty property, bool create)
        {
            if (slots.TryGetValue(property, out var slot)) return slot;
            if (!create) return null;
            slot = new Slot();
            slot.Default = DefaultOf(property);
            slot.HasDefault = true;
            slot.Effective = slot.Default;
            slots[property] = slot;
            return slot;
        }

        object DefaultOf(BindableProperty property)
            => property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var slot = GetSlot(property, property.DefaultValueCreator != null);
            return slot != null ? slot.Effective : property.DefaultValue;
        }

        public bool IsSet(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            return slot != null && (slot.Set[LocalLayer] || slot.Set[TriggerLayer] || slot.Set[StyleLayer]);
        }

        internal bool IsSetLocally(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            return slot != null && slot.Set[LocalLayer];
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetValueFromCode(property, value);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value)
        {
            if (propertyKey == null) throw new ArgumentNullException(nameof(propertyKey));
            SetValueFromCode(propertyKey.BindableProperty, value);
        }

        void SetValueFromCode(BindableProperty property, object value)
        {
            var slot = GetSlot(property, true);
            if (slot.Binding != null)
            {
                var mode = slot.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) { slot.Binding.Unapply(); slot.Binding = null; }
            }
            slot.DynamicKey = null;
            SetLayerValue(property, LocalLayer, value, true);
            if (slot.Binding != null && (slot.Binding.Mode == BindingMode.TwoWay || slot.Binding.Mode == BindingMode.OneWayToSource))
                slot.Binding.OnTargetChanged();
        }

        // A change made by the user on screen: keeps bindings, pushes to the source of a TwoWay/OneWayToSource binding.
        internal void SetValueFromUser(BindableProperty property, object value) => SetLocalValuePushingSource(property, value);

        // As on the device: the source of a TwoWay/OneWayToSource binding has the user's value before the property's
        // propertyChanged callback and PropertyChanged run (a Switch's Toggled handler reads the updated source).
        // (Only for the user's changes; sets from code keep pushing afterwards.)
        void SetLocalValuePushingSource(BindableProperty property, object value)
        {
            var binding = GetSlot(property, true).Binding;
            if (binding == null || !(binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.OneWayToSource))
            {
                SetLayerValue(property, LocalLayer, value, true);
                return;
            }
            bool pushed = false;
            SetLayerValue(property, LocalLayer, value, true, () => { pushed = true; binding.OnTargetChanged(); });
            if (!pushed) binding.OnTargetChanged();
        }

        public void ClearValue(BindableProperty property)
        {
            if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            var slot = GetSlot(property, false);
            if (slot != null) slot.DynamicKey = null;
            ClearLayerValue(property, LocalLayer);
        }

        public void ClearValue(BindablePropertyKey propertyKey) => ClearLayerValue(propertyKey.BindableProperty, LocalLayer);

        internal void SetValueFromBinding(BindableProperty property, object value, int layer)
        {
            if (value == BindableProperty.UnsetValue) { ClearLayerValue(property, layer); return; }
            SetLayerValue(property, layer, value, false);
        }

        internal void SetLayerValue(BindableProperty property, int layer, object value, bool throwOnBadType, Action beforeChanged = null)
        {
            if (!TypeConversion.TryConvert(value, property.ReturnType, out var converted))
            {
                if (throwOnBadType) throw new ArgumentException($"Value of type {value?.GetType().Name} is an invalid value for {property.PropertyName}", nameof(value));
                converted = property.DefaultValue;
            }
            value = converted;
            if (property.Validate != null && !property.Validate(this, value))
            {
                if (throwOnBadType) throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
                return;
            }
            if (property.Coerce != null) value = property.Coerce(this, value);
            var slot = GetSlot(property, true);
            var old = slot.Effective;
            bool shadowed = false;
            for (int i = 0; i < layer; i++) if (slot.Set[i]) { shadowed = true; break; }
            if (shadowed || Equals(old, value))
            {
                slot.Values[layer] = value;
                slot.Set[layer] = true;
                if (!shadowed) slot.Effective = value;
                return;
            }
            OnPropertyChanging(property.PropertyName);
            property.Changing?.Invoke(this, old, value);
            slot.Values[layer] = value;
            slot.Set[layer] = true;
            slot.Effective = value;
            beforeChanged?.Invoke();
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        internal void ClearLayerValue(BindableProperty property, int layer)
        {
            var slot = GetSlot(property, false);
            if (slot == null || !slot.Set[layer]) return;
            slot.Set[layer] = false;
            slot.Values[layer] = null;
            object value = slot.Default;
            for (int i = 0; i < 4; i++) if (slot.Set[i]) { value = slot.Values[i]; break; }
            var old = slot.Effective;
            if (Equals(old, value)) { slot.Effective = value; return; }
            OnPropertyChanging(property.PropertyName);
            property.Changing?.Invoke(this, old, value);
            slot.Effective = value;
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        internal object GetLayerValue(BindableProperty property, int layer, out bool isSet)
        {
            var slot = GetSlot(property, false);
            isSet = slot != null && slot.Set[layer];
            return isSet ? slot.Values[layer] : null;
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var slot = GetSlot(targetProperty, true);
            slot.Binding?.Unapply();
            slot.DynamicKey = null;
            slot.Binding = binding.CreateExpression(this, targetProperty, LocalLayer);
            slot.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot?.Binding == null) return;
            slot.Binding.Unapply();
            slot.Binding = null;
        }

        internal BindingBase GetBinding(BindableProperty property) => GetSlot(property, false)?.Binding?.Binding;

        internal void SetStyleBinding(BindableProperty property, BindingBase binding)
        {
            var slot = GetSlot(property, true);
            slot.StyleBinding?.Unapply();
            if (binding == null) slot.StyleDynamicKey = null;
            slot.StyleBinding = binding == null ? null : binding.CreateExpression(this, property, StyleLayer);
            slot.StyleBinding?.Apply();
        }

        internal void ClearStyle(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot == null) return;
            slot.StyleBinding?.Unapply();
            slot.StyleBinding = null;
            slot.StyleDynamicKey = null;
            ClearLayerValue(property, StyleLayer);
        }

        internal void SetDynamicResourceCore(BindableProperty property, string key, bool style)
        {
            var slot = GetSlot(property, true);
            if (style) slot.StyleDynamicKey = key;
            else { slot.Binding?.Unapply(); slot.Binding = null; slot.DynamicKey = key; }
            ResolveDynamic(property, slot);
        }

        internal void RemoveDynamicResourceCore(BindableProperty property)
        {
            var slot = GetSlot(property, false);
            if (slot != null) slot.DynamicKey = null;
        }

        void ResolveDynamic(BindableProperty property, Slot slot)
        {
            if (slot.DynamicKey != null && TryFindResourceForBinding(slot.DynamicKey, out var value))
                SetLayerValue(property, LocalLayer, value, false);
            if (slot.StyleDynamicKey != null && TryFindResourceForBinding(slot.StyleDynamicKey, out var svalue))
                SetLayerValue(property, StyleLayer, svalue, false);
        }

        internal void RefreshDynamicResources()
        {
            foreach (var pair in slots.ToList())
                if (pair.Value.DynamicKey != null || pair.Value.StyleDynamicKey != null) ResolveDynamic(pair.Key, pair.Value);
        }

        internal virtual bool TryFindResourceForBinding(string key, out object value)
        {
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        internal void SetInheritedBindingContext(object value)
        {
            var slot = GetSlot(BindingContextProperty, true);
            if (slot.Set[InheritedLayer] && ReferenceEquals(slot.Values[InheritedLayer], value)) return;
            slot.Values[InheritedLayer] = value;
            slot.Set[InheritedLayer] = true;
            if (slot.Binding != null) slot.Binding.Apply();
            else SetLayerValue(BindingContextProperty, InheritedLayer, value, false);
        }

        internal object InheritedBindingContext => GetLayerValue(BindingContextProperty, InheritedLayer, out _);

        internal void ApplyBindings(bool contextOnly)
        {
            foreach (var pair in slots.ToList())
            {
                if (pair.Key == BindingContextProperty) continue;
                if (pair.Value.Binding != null && (!contextOnly || pair.Value.Binding.UsesContext)) pair.Value.Binding.Apply();
                if (pair.Value.StyleBinding != null && (!contextOnly || pair.Value.StyleBinding.UsesContext)) pair.Value.StyleBinding.Apply();
            }
        }

        void BindingContextChangedCore()
        {
            ApplyBindings(true);
            OnBindingContextChangedInternal();
            OnBindingContextChanged();
        }

        internal virtual void OnBindingContextChangedInternal() { }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected void UnapplyBindings()
        {
            foreach (var slot in slots.Values) { slot.Binding?.Unapply(); slot.StyleBinding?.Unapply(); }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.SetInheritedBindingContext(value);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

        public static void SetBinding<TSource>(this BindableObject self, BindableProperty targetProperty, Expression<Func<TSource, object>> sourceProperty,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
        {
            Expression body = sourceProperty.Body;
            while (body is UnaryExpression u) body = u.Operand;
            var parts = new List<string>();
            while (body is MemberExpression m) { parts.Insert(0, m.Member.Name); body = m.Expression; }
            self.SetBinding(targetProperty, new Binding(string.Join(".", parts), mode, converter, stringFormat: stringFormat));
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public static class TypeConversion
    {
        public static bool TryConvert(object value, Type targetType, out object result)
        {
            result = value;
            if (targetType == null || targetType == typeof(object)) return true;
            if (value == null)
            {
                if (!targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null) return true;
                result = Activator.CreateInstance(targetType);
                return true;
            }
            if (targetType.IsInstanceOfType(value)) return true;
            var underlying = Nullable.GetUnderlyingType(targetType);
            if (underlying != null) return TryConvert(value, underlying, out result);
            try
            {
                if (targetType == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                    return true;
                }
                if (value is string s)
                {
                    var converterType = TypeConverterOf(targetType);
                    if (converterType != null)
                    {
                        result = ((TypeConverter)Activator.CreateInstance(converterType)).ConvertFromInvariantString(s);
                        return true;
                    }
                    if (targetType.IsEnum) { result = Enum.Parse(targetType, s.Trim(), true); return true; }
                    if (targetType == typeof(Type)) { result = Type.GetType(s); return result != null; }
                    if (targetType == typeof(Uri)) { result = new Uri(s, UriKind.RelativeOrAbsolute); return true; }
                    if (targetType == typeof(TimeSpan)) { result = TimeSpan.Parse(s, CultureInfo.InvariantCulture); return true; }
                    if (targetType == typeof(DateTime)) { result = DateTime.Parse(s, CultureInfo.InvariantCulture); return true; }
                    if (targetType == typeof(bool)) { result = bool.Parse(s.Trim()); return true; }
                    if (targetType == typeof(char)) { result = s.Length > 0 ? s[0] : '\0'; return true; }
                }
                if (targetType.IsEnum && value is IConvertible)
                {
                    result = Enum.ToObject(targetType, Convert.ChangeType(value, Enum.GetUnderlyingType(targetType), CultureInfo.InvariantCulture));
                    return true;
                }
                var implicitOp = FindImplicit(targetType, value.GetType());
                if (implicitOp != null) { result = implicitOp.Invoke(null, new[] { value }); return true; }
                if (value is IConvertible && (targetType.IsPrimitive || targetType == typeof(decimal)))
                {
                    result = Convert.ChangeType(value, targetType, value is string ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
                    return true;
                }
            }
            catch (Exception) { }
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type targetType, Type sourceType)
        {
            foreach (var type in new[] { targetType, sourceType })
                foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (m.Name == "op_Implicit" && m.ReturnType == targetType)
                    {
                        var p = m.GetParameters();
                        if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(sourceType)) return m;
                    }
            return null;
        }

        // Converts a literal for a bindable property, honouring a [TypeConverter] on its CLR property or static Get accessor.
        public static object ConvertForProperty(BindableProperty property, object value)
        {
            if (value is string s && property.ReturnType != typeof(string) && property.ReturnType != typeof(object) && property.DeclaringType != null)
            {
                MemberInfo member = property.DeclaringType.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == property.PropertyName)
                    ?? (MemberInfo)property.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Get" + property.PropertyName);
                var converterType = TypeConverterOf(member);
                if (converterType != null) return ((TypeConverter)Activator.CreateInstance(converterType)).ConvertFromInvariantString(s);
            }
            return TryConvert(value, property.ReturnType, out var result) ? result : value;
        }

        public static Type TypeConverterOf(MemberInfo member)
        {
            var attr = member?.GetCustomAttributes(typeof(TypeConverterAttribute), true).OfType<TypeConverterAttribute>().FirstOrDefault();
            if (attr == null) return null;
            return Type.GetType(attr.ConverterTypeName) ?? typeof(TypeConverter).Assembly.GetType(attr.ConverterTypeName.Split(',')[0]);
        }
    }
}
