// Stand-in for Xamarin.Forms (not served): the element tree (Element, NavigableElement, VisualElement, View),
// BindingContext inheritance, resource lookup up the tree, dynamic resources, styles, triggers, behaviors, name scopes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        // Set on the root of an instantiated ControlTemplate: the templated page/view it belongs to.
        internal Element TemplateOwner;

        internal IReadOnlyList<Element> LogicalChildren => logicalChildren;

        // What is drawn inside this element, in screen order.
        internal virtual IEnumerable<Element> VisualChildren => logicalChildren.Where(c => !(c is IGestureRecognizer) && !(c is MenuItem));

        public Element Parent
        {
            get => parent;
            set
            {
                if (ReferenceEquals(parent, value)) return;
                OnPropertyChanging();
                parent = value;
                if (value != null) SetInheritedBindingContext(value.BindingContext);
                RefreshTree();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        internal void AddLogicalChild(Element child)
        {
            if (child == null) return;
            if (!logicalChildren.Contains(child)) logicalChildren.Add(child);
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null) return;
            int index = logicalChildren.IndexOf(child);
            if (index < 0) return;
            logicalChildren.RemoveAt(index);
            OnChildRemoved(child, index);
        }

        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            if (ReferenceEquals(child.Parent, this)) child.Parent = null;
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnParentSet() { }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) => base.OnPropertyChanged(propertyName);

        internal override void OnBindingContextChangedInternal()
        {
            var context = BindingContext;
            foreach (var child in logicalChildren.ToList()) child.SetInheritedBindingContext(context);
        }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResourceCore(property, key, false);

        public void RemoveDynamicResource(BindableProperty property) => RemoveDynamicResourceCore(property);

        internal virtual ResourceDictionary ResourcesOrNull => null;

        public bool TryFindResource(string key, out object value)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                var rd = e.ResourcesOrNull;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
                if (e is Application) { value = null; return false; }
            }
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        internal override bool TryFindResourceForBinding(string key, out object value) => TryFindResource(key, out value);

        // Re-resolves dynamic resources, styles and template bindings in this subtree (after a move or a resource change).
        internal void RefreshTree()
        {
            RefreshDynamicResources();
            (this as NavigableElement)?.ApplyStyles();
            foreach (var p in SetProperties)
            {
                var b = GetBinding(p);
                if (b is TemplateBinding) SetBinding(p, b);
            }
            OnTreeRefreshed();
            foreach (var child in logicalChildren.ToList()) child.RefreshTree();
        }

        internal virtual void OnTreeRefreshed() { }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var c in logicalChildren.ToList())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).ApplyStyles());

        IList<string> styleClass;
        INavigation navigation;
        readonly Dictionary<BindableProperty, object> styled = new Dictionary<BindableProperty, object>();
        readonly List<TriggerBase> styleTriggers = new List<TriggerBase>();
        readonly List<Behavior> styleBehaviors = new List<Behavior>();

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> StyleClass
        {
            get => styleClass;
            set
            {
                if (styleClass is ObservableCollection<string> old) old.CollectionChanged -= OnStyleClassChanged;
                var list = value == null ? null : new ObservableCollection<string>(value);
                styleClass = list;
                if (list != null) list.CollectionChanged += OnStyleClassChanged;
                ApplyStyles();
            }
        }

        void OnStyleClassChanged(object sender, NotifyCollectionChangedEventArgs e) => ApplyStyles();

        public INavigation Navigation
        {
            get => navigation ?? (navigation = new NavigationProxy(this));
            internal set => navigation = value;
        }

        internal void ApplyStyles()
        {
            var styles = new List<Style>();
            var explicitStyle = Style;
            if (explicitStyle == null)
            {
                var own = GetType();
                for (var t = own; t != null && t != typeof(NavigableElement); t = t.BaseType)
                    if (TryFindResource(t.FullName, out var o) && o is Style s && (t == own || s.ApplyToDerivedTypes)) { styles.Add(s); break; }
            }
            if (styleClass != null)
                foreach (var cls in styleClass)
                    if (TryFindResource(Style.StyleClassPrefix + cls, out var o))
                    {
                        if (o is Style s) styles.Add(s);
                        else if (o is IEnumerable<Style> many) styles.AddRange(many.Where(x => x.TargetType == null || x.TargetType.IsInstanceOfType(this)));
                    }
            if (explicitStyle != null) styles.Add(explicitStyle);
            if (styles.Count == 0 && styled.Count == 0 && styleTriggers.Count == 0 && styleBehaviors.Count == 0) return;

            var values = new Dictionary<BindableProperty, object>();
            var triggers = new List<TriggerBase>();
            var behaviors = new List<Behavior>();
            foreach (var style in styles)
                foreach (var s in Flatten(style))
                {
                    foreach (var setter in s.Setters) if (setter.Property != null) values[setter.Property] = setter.Value;
                    triggers.AddRange(s.Triggers);
                    behaviors.AddRange(s.Behaviors);
                }
            foreach (var p in styled.Keys.ToList())
                if (!values.ContainsKey(p)) { ClearStyle(p); styled.Remove(p); }
            foreach (var pair in values)
            {
                if (styled.TryGetValue(pair.Key, out var prev) && ReferenceEquals(prev, pair.Value) && !(prev is DynamicResource)) continue;
                styled[pair.Key] = pair.Value;
                ClearStyleKeepValue(pair.Key);
                Setter.ApplyTo(this, pair.Key, pair.Value, StyleLayer);
            }
            foreach (var t in styleTriggers.Except(triggers).ToList()) { t.DetachFrom(this); styleTriggers.Remove(t); }
            foreach (var t in triggers.Except(styleTriggers).ToList()) { t.AttachTo(this); styleTriggers.Add(t); }
            foreach (var b in styleBehaviors.Except(behaviors).ToList()) { b.DetachFrom(this); styleBehaviors.Remove(b); }
            foreach (var b in behaviors.Except(styleBehaviors).ToList()) { b.AttachTo(this); styleBehaviors.Add(b); }
        }

        void ClearStyleKeepValue(BindableProperty p) => SetStyleBinding(p, null);

        IEnumerable<Style> Flatten(Style style)
        {
            var chain = new List<Style>();
            for (var s = style; s != null && !chain.Contains(s);)
            {
                chain.Insert(0, s);
                if (s.BasedOn != null) s = s.BasedOn;
                else if (s.BaseResourceKey != null && TryFindResource(s.BaseResourceKey, out var o)) s = o as Style;
                else s = null;
            }
            return chain;
        }
    }

    public class VisualElement : NavigableElement, IAnimatable
    {
        /// <summary>
        /// Both do nothing in this stub, unlike Xamarin.Forms, where BatchBegin counts nested
        /// batches and BatchCommit counts them down and raises BatchCommitted when the count
        /// reaches zero.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleXProperty = BindableProperty.Create(nameof(ScaleX), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationXProperty = BindableProperty.Create(nameof(RotationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty RotationYProperty = BindableProperty.Create(nameof(RotationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

        ResourceDictionary resources;
        ObservableCollection<Behavior> behaviors;
        ObservableCollection<TriggerBase> triggers;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double RotationX { get => (double)GetValue(RotationXProperty); set => SetValue(RotationXProperty, value); }
        public double RotationY { get => (double)GetValue(RotationYProperty); set => SetValue(RotationYProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public Rectangle Bounds => new Rectangle(X, Y, Width, Height);

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public event EventHandler MeasureInvalidated;

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null) { resources = new ResourceDictionary(); resources.Changed += OnResourcesChanged; }
                return resources;
            }
            set
            {
                if (resources != null) resources.Changed -= OnResourcesChanged;
                resources = value;
                if (resources != null) resources.Changed += OnResourcesChanged;
                RefreshTree();
            }
        }

        internal override ResourceDictionary ResourcesOrNull => resources;

        void OnResourcesChanged() => RefreshTree();

        public IList<Behavior> Behaviors
        {
            get
            {
                if (behaviors == null)
                {
                    behaviors = new ObservableCollection<Behavior>();
                    behaviors.CollectionChanged += (s, e) =>
                    {
                        if (e.OldItems != null) foreach (Behavior b in e.OldItems) b.DetachFrom(this);
                        if (e.NewItems != null) foreach (Behavior b in e.NewItems) b.AttachTo(this);
                    };
                }
                return behaviors;
            }
        }

        public IList<TriggerBase> Triggers
        {
            get
            {
                if (triggers == null)
                {
                    triggers = new ObservableCollection<TriggerBase>();
                    triggers.CollectionChanged += (s, e) =>
                    {
                        if (e.OldItems != null) foreach (TriggerBase t in e.OldItems) t.DetachFrom(this);
                        if (e.NewItems != null) foreach (TriggerBase t in e.NewItems) t.AttachTo(this);
                    };
                }
                return triggers;
            }
        }

        /// <summary>
        /// In this stub the element focuses itself: it sets IsFocused, raises Focused and always
        /// returns true. In Xamarin.Forms the request goes out through FocusChangeRequested for the
        /// platform to handle, and the call returns false when no handler is attached. Unfocus
        /// below is handled the same way in this stub.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            SetValueFromBinding(IsFocusedProperty, true, LocalLayer);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValueFromBinding(IsFocusedProperty, false, LocalLayer);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>
        /// X, Y, Width and Height change here without PropertyChanged, unlike Xamarin.Forms, where
        /// setting the bounds raises change notifications for each of them. In this stub,
        /// SizeAllocated and SizeChanged run only when the width or height differs, so a move alone
        /// raises no event.
        /// </summary>
        public void Layout(Rectangle bounds)
        {
            bool changed = X != bounds.X || Y != bounds.Y || Width != bounds.Width || Height != bounds.Height;
            X = bounds.X; Y = bounds.Y;
            if (Width != bounds.Width || Height != bounds.Height)
            {
                Width = bounds.Width; Height = bounds.Height;
                SizeAllocated(bounds.Width, bounds.Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal virtual void SizeAllocated(double width, double height) => OnSizeAllocated(width, height);

        protected virtual void OnSizeAllocated(double width, double height) { }

        public virtual SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None)
        {
            var request = OnMeasure(widthConstraint, heightConstraint);
            if (this is View view && (flags & MeasureFlags.IncludeMargins) != 0)
            {
                var m = view.Margin;
                request = new SizeRequest(new Size(request.Request.Width + m.HorizontalThickness, request.Request.Height + m.VerticalThickness), request.Minimum);
            }
            return request;
        }

        /// <summary>
        /// This stub measures only from WidthRequest and HeightRequest, giving 0 for a negative
        /// (unset) request. Xamarin.Forms asks the platform renderer for the native size instead.
        /// For example, a WidthRequest of -1 and a HeightRequest of 40 give a request of 0 by 40
        /// here, whatever the constraints are.
        /// </summary>
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double w = WidthRequest >= 0 ? WidthRequest : 0, h = HeightRequest >= 0 ? HeightRequest : 0;
            return new SizeRequest(new Size(w, h));
        }

        [Obsolete("OnSizeRequest is obsolete as of version 2.2.0. Please use OnMeasure instead.")]
        protected virtual SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint) => OnMeasure(widthConstraint, heightConstraint);

        protected virtual void InvalidateMeasure() => MeasureInvalidated?.Invoke(this, EventArgs.Empty);
    }

    [Flags]
    public enum MeasureFlags { None = 0, IncludeMargins = 1 }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        readonly ObservableCollection<IGestureRecognizer> gestureRecognizers = new ObservableCollection<IGestureRecognizer>();

        public View()
        {
            gestureRecognizers.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var g in e.OldItems.OfType<Element>()) RemoveLogicalChild(g);
                if (e.NewItems != null) foreach (var g in e.NewItems.OfType<Element>()) AddLogicalChild(g);
            };
        }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => gestureRecognizers;
    }

    public interface INativeElementView
    {
        Element Element { get; }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null)
                {
                    var found = scope.FindByName(name);
                    if (found != null) return (T)found;
                }
            }
            return default(T);
        }
    }

    // ---- resources ----

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();

        internal event Action Changed;

        public ResourceDictionary()
        {
            var subscribed = new List<ResourceDictionary>();
            merged.CollectionChanged += (s, e) =>
            {
                foreach (var d in subscribed) d.Changed -= RaiseChanged;
                subscribed.Clear();
                foreach (var d in merged) { d.Changed += RaiseChanged; subscribed.Add(d); }
                RaiseChanged();
            };
        }

        void RaiseChanged() => Changed?.Invoke();

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        public Uri Source { get; set; }
        public Type MergedWith { get; set; }

        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var value)) return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set { inner[index] = value; RaiseChanged(); }
        }

        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
            RaiseChanged();
        }

        public void Add(Style style)
        {
            if (string.IsNullOrEmpty(style.Class)) { inner[style.TargetType.FullName] = style; RaiseChanged(); return; }
            var key = Style.StyleClassPrefix + style.Class;
            if (inner.TryGetValue(key, out var existing) && existing is List<Style> list) list.Add(style);
            else inner[key] = new List<Style> { style };
            RaiseChanged();
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);

        public void Clear() { inner.Clear(); RaiseChanged(); }
        public bool Remove(string key) { var r = inner.Remove(key); if (r) RaiseChanged(); return r; }
        public bool ContainsKey(string key) => inner.ContainsKey(key);

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && inner.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--)
                if (merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        internal const string StyleClassPrefix = "Xamarin.Forms.StyleClass.";

        public Style([Parameter("TargetType")] Type targetType) { TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType)); }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal static void ApplyTo(BindableObject target, BindableProperty property, object value, int layer)
        {
            if (value is DynamicResource dr)
            {
                if (layer == BindableObject.StyleLayer) target.SetDynamicResourceCore(property, dr.Key, true);
                else if (target is Element el && el.TryFindResource(dr.Key, out var found)) target.SetValueFromBinding(property, found, layer);
                return;
            }
            if (value is BindingBase binding)
            {
                if (layer == BindableObject.StyleLayer) target.SetStyleBinding(property, binding);
                return;
            }
            target.SetValueFromBinding(property, TypeConversion.ConvertForProperty(property, value), layer);
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        readonly Dictionary<BindableObject, Action> attached = new Dictionary<BindableObject, Action>();

        internal TriggerBase(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public bool IsSealed { get; private set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void AttachTo(BindableObject target)
        {
            IsSealed = true;
            if (attached.ContainsKey(target)) return;
            bool active = false;
            Action evaluate = () =>
            {
                bool now = IsActive(target);
                if (now == active) return;
                active = now;
                foreach (var s in Setters)
                {
                    if (s.Property == null) continue;
                    if (now) Setter.ApplyTo(target, s.Property, s.Value, BindableObject.TriggerLayer);
                    else target.ClearLayerValue(s.Property, BindableObject.TriggerLayer);
                }
            };
            attached[target] = Watch(target, evaluate) + (() => { if (active) foreach (var s in Setters) if (s.Property != null) target.ClearLayerValue(s.Property, BindableObject.TriggerLayer); });
            evaluate();
        }

        internal void DetachFrom(BindableObject target)
        {
            if (attached.TryGetValue(target, out var undo)) { attached.Remove(target); undo(); }
        }

        internal abstract bool IsActive(BindableObject target);
        internal abstract Action Watch(BindableObject target, Action evaluate);

        internal static bool Matches(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null || expected == null) return false;
            if (expected is string s && TypeConversion.TryConvert(s, actual.GetType(), out var conv) && Equals(conv, actual)) return true;
            return string.Equals(actual.ToString(), expected.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        sealed class Probe : BindableObject
        {
            public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(Probe), null,
                propertyChanged: (b, o, n) => ((Probe)b).Changed?.Invoke());
            public Action Changed;
        }

        readonly Dictionary<BindableObject, Probe> probes = new Dictionary<BindableObject, Probe>();

        public DataTrigger([Parameter("TargetType")] Type targetType) : base(targetType) { }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override bool IsActive(BindableObject target)
            => probes.TryGetValue(target, out var p) && Matches(p.GetValue(Probe.ValueProperty), Value);

        internal override Action Watch(BindableObject target, Action evaluate)
        {
            var probe = new Probe();
            probes[target] = probe;
            probe.BindingContext = target.BindingContext;
            if (Binding != null) probe.SetBinding(Probe.ValueProperty, Binding);
            probe.Changed = evaluate;
            EventHandler ctx = (s, e) => probe.BindingContext = target.BindingContext;
            target.BindingContextChanged += ctx;
            return () => { target.BindingContextChanged -= ctx; probe.RemoveBinding(Probe.ValueProperty); probes.Remove(target); };
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        public Trigger([Parameter("TargetType")] Type targetType) : base(targetType) { }

        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal override bool IsActive(BindableObject target) => Property != null && Matches(target.GetValue(Property), Value);

        internal override Action Watch(BindableObject target, Action evaluate)
        {
            PropertyChangedEventHandler h = (s, e) => { if (Property != null && e.PropertyName == Property.PropertyName) evaluate(); };
            target.PropertyChanged += h;
            return () => target.PropertyChanged -= h;
        }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior() : this(typeof(BindableObject)) { }
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }

        protected Type AssociatedType { get; }

        /// <summary>
        /// There are no checks here. Xamarin.Forms throws if the target is null or is not an
        /// instance of AssociatedType. In this stub, a wrong target for a Behavior&lt;T&gt; fails
        /// only at the cast in OnAttachedTo, with an InvalidCastException.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable) { }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable) { }
    }
}

namespace Xamarin.Forms.Internals
{
    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);

        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            names[name] = scopedElement;
        }

        public void UnregisterName(string name) => names.Remove(name);

        internal string NameOf(object scopedElement) => names.FirstOrDefault(p => ReferenceEquals(p.Value, scopedElement)).Key;
    }
}
