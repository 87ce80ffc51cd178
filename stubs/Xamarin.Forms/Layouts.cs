// Stand-in for Xamarin.Forms (not served): layouts (Layout, Layout<T>, StackLayout, Grid, FlexLayout, ScrollView),
// templated views (ContentView, Frame, ControlTemplate, ContentPresenter), data templates and BindableLayout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness),
            propertyChanged: (b, o, n) => ((Layout)b).InvalidateLayout());
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public static readonly BindableProperty CascadeInputTransparentProperty = BindableProperty.Create(nameof(CascadeInputTransparent), typeof(bool), typeof(Layout), true);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }

        /// <summary>
        /// Returns a new list built from VisualChildren on every call, so it does not track later
        /// changes and, for Grid, comes back sorted by row and column. In Xamarin.Forms this
        /// property exposes the layout's live internal child list.
        /// </summary>
        public IReadOnlyList<Element> Children => VisualChildren.ToList();

        public event EventHandler LayoutChanged;

        public void ForceLayout() => SizeAllocated(Width, Height);

        /// <summary>
        /// Hands the child the whole region unchanged. In Xamarin.Forms this method also measures
        /// the child and uses its Margin, HorizontalOptions and VerticalOptions to size and place
        /// it within the region.
        /// </summary>
        public static void LayoutChildIntoBoundingRegion(VisualElement child, Rectangle region) => child.Layout(region);

        internal override void SizeAllocated(double width, double height)
        {
            base.SizeAllocated(width, height);
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, width - p.HorizontalThickness), Math.Max(0, height - p.VerticalThickness));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every child gets the same padded rectangle. StackLayout, FlexLayout and Grid in this
        /// stub do not override this method, so their children overlap instead of being stacked
        /// with Spacing, wrapped, or placed into rows and columns as Xamarin.Forms does.
        /// </summary>
        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in VisualChildren.OfType<VisualElement>()) LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
        }

        protected virtual void InvalidateLayout() => InvalidateMeasure();
        protected virtual void OnChildMeasureInvalidated() { }
        protected virtual bool ShouldInvalidateOnChildAdded(View child) => true;
        protected virtual bool ShouldInvalidateOnChildRemoved(View child) => true;
        protected void UpdateChildrenLayout() => ForceLayout();
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        internal readonly ObservableCollection<T> children;

        protected Layout()
        {
            children = CreateChildren();
            children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (T c in e.OldItems) { RemoveLogicalChild(c); OnRemoved(c); }
                if (e.NewItems != null) foreach (T c in e.NewItems) { AddLogicalChild(c); OnAdded(c); }
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    foreach (var c in LogicalChildren.OfType<T>().ToList()) if (!children.Contains(c)) { RemoveLogicalChild(c); OnRemoved(c); }
                InvalidateLayout();
            };
        }

        internal virtual ObservableCollection<T> CreateChildren() => new ObservableCollection<T>();

        public new IList<T> Children => children;

        internal override IEnumerable<Element> VisualChildren => children;

        protected virtual void OnAdded(T view) { }
        protected virtual void OnRemoved(T view) { }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(FlexDirection), typeof(FlexLayout), FlexDirection.Row);
        public static readonly BindableProperty WrapProperty = BindableProperty.Create(nameof(Wrap), typeof(FlexWrap), typeof(FlexLayout), FlexWrap.NoWrap);
        public static readonly BindableProperty JustifyContentProperty = BindableProperty.Create(nameof(JustifyContent), typeof(FlexJustify), typeof(FlexLayout), FlexJustify.Start);
        public static readonly BindableProperty AlignItemsProperty = BindableProperty.Create(nameof(AlignItems), typeof(FlexAlignItems), typeof(FlexLayout), FlexAlignItems.Stretch);
        public FlexDirection Direction { get => (FlexDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public FlexWrap Wrap { get => (FlexWrap)GetValue(WrapProperty); set => SetValue(WrapProperty, value); }
        public FlexJustify JustifyContent { get => (FlexJustify)GetValue(JustifyContentProperty); set => SetValue(JustifyContentProperty, value); }
        public FlexAlignItems AlignItems { get => (FlexAlignItems)GetValue(AlignItemsProperty); set => SetValue(AlignItemsProperty, value); }
    }

    // ---- grid ----

    public interface IDefinition
    {
        event EventHandler SizeChanged;
    }

    public sealed class ColumnDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((ColumnDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) { Width = width; }
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public event EventHandler SizeChanged;
    }

    public sealed class RowDefinition : BindableObject, IDefinition
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((RowDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public RowDefinition() { }
        public RowDefinition(GridLength height) { Height = height; }
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        public event EventHandler SizeChanged;
    }

    public class DefinitionCollection<T> : Collection<T> where T : IDefinition
    {
        internal DefinitionCollection() { }
        public event EventHandler ItemSizeChanged;
        /// <summary>
        /// ItemSizeChanged is raised only when an item is inserted. Removing or replacing an item
        /// raises nothing, and the collection never subscribes to an item's own SizeChanged event,
        /// so changing a definition's Width or Height is not reported through ItemSizeChanged as it
        /// is in Xamarin.Forms.
        /// </summary>
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); ItemSizeChanged?.Invoke(this, EventArgs.Empty); }
    }

    [TypeConverter(typeof(ColumnDefinitionCollectionTypeConverter))]
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

    [TypeConverter(typeof(RowDefinitionCollectionTypeConverter))]
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }

    public sealed class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new ColumnDefinitionCollection();
            foreach (var part in value.Split(',')) c.Add(new ColumnDefinition((GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(part)));
            return c;
        }
    }

    public sealed class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new RowDefinitionCollection();
            foreach (var part in value.Split(',')) c.Add(new RowDefinition((GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(part)));
            return c;
        }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, validateValue: (b, v) => (int)v >= 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, validateValue: (b, v) => (int)v >= 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new ColumnDefinitionCollection());
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: b => new RowDefinitionCollection());

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(IEnumerable<View> views);
            void AddHorizontal(View view);
            void AddVertical(IEnumerable<View> views);
            void AddVertical(View view);
        }

        sealed class GridChildren : ObservableCollection<View>, IGridList<View>
        {
            readonly Grid grid;
            public GridChildren(Grid grid) { this.grid = grid; }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left); SetRow(view, top);
                Add(view);
            }

            /// <summary>
            /// Spans are clamped to at least 1. For example, left 3 and right 3 give a column span
            /// of 1. In Xamarin.Forms this overload throws ArgumentOutOfRangeException for negative
            /// left or top, and also when right is not greater than left or bottom is not greater
            /// than top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top);
                SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }

            public void AddHorizontal(IEnumerable<View> views) { foreach (var v in views) AddHorizontal(v); }
            public void AddHorizontal(View view)
            {
                int col = this.Any() ? this.Max(v => GetColumn(v) + GetColumnSpan(v)) : 0;
                Add(view, col, 0);
            }
            public void AddVertical(IEnumerable<View> views) { foreach (var v in views) AddVertical(v); }
            public void AddVertical(View view)
            {
                int row = this.Any() ? this.Max(v => GetRow(v) + GetRowSpan(v)) : 0;
                Add(view, 0, row);
            }
        }

        internal override ObservableCollection<View> CreateChildren() => new GridChildren(this);

        public new IGridList<View> Children => (IGridList<View>)children;

        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        // Screen order: row by row, then column, then insertion order.
        internal override IEnumerable<Element> VisualChildren => children.Select((c, i) => (c, i)).OrderBy(t => GetRow(t.c)).ThenBy(t => GetColumn(t.c)).ThenBy(t => t.i).Select(t => t.c);
    }

    // ---- scroll ----

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanging: (b, o, n) => ((ScrollView)b).RemoveLogicalChild(o as Element),
            propertyChanged: (b, o, n) => ((ScrollView)b).AddLogicalChild(n as Element));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }

        public event EventHandler<ScrolledEventArgs> Scrolled;

        internal override IEnumerable<Element> VisualChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        /// <summary>
        /// Sets ScrollX and ScrollY at once and returns a completed task whatever animated is. In
        /// Xamarin.Forms the task completes only after the platform has finished scrolling.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The element and position arguments are ignored, ScrollX and ScrollY stay the same, and
        /// Scrolled reports the current offsets. In Xamarin.Forms this scrolls to the element's
        /// position, and an element that is not inside this ScrollView throws ArgumentException.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            Scrolled?.Invoke(this, new ScrolledEventArgs(ScrollX, ScrollY));
            return Task.CompletedTask;
        }
    }

    // ---- templates ----

    public class ElementTemplate : IDataTemplate
    {
        Func<object> loadTemplate;

        internal ElementTemplate() { }
        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { if (type == null) throw new ArgumentNullException(nameof(type)); }
        internal ElementTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }

        Func<object> IDataTemplate.LoadTemplate { get => loadTemplate; set => loadTemplate = value; }
        internal Func<object> LoadTemplate { get => loadTemplate; set => loadTemplate = value; }

        public object CreateContent()
        {
            if (loadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            if (this is DataTemplateSelector) throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            var content = loadTemplate();
            if (content is BindableObject bindable && this is DataTemplate dt) dt.ApplyTo(bindable);
            return content;
        }
    }

    public static class DataTemplateExtensions
    {
        public static void SetBinding(this DataTemplate self, BindableProperty targetProperty, string path) => self.SetBinding(targetProperty, new Binding(path));
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }

        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        public void SetBinding(BindableProperty property, BindingBase binding) { Values.Remove(property); Bindings[property] = binding; }
        public void SetValue(BindableProperty property, object value) { Bindings.Remove(property); Values[property] = value; }

        internal void ApplyTo(BindableObject bindable)
        {
            foreach (var v in Values) bindable.SetValue(v.Key, v.Value);
            foreach (var b in Bindings) bindable.SetBinding(b.Key, b.Value);
        }

        // Picks the concrete template for an item (resolving selectors).
        internal static DataTemplate Resolve(DataTemplate template, object item, BindableObject container)
        {
            var t = template;
            for (int i = 0; i < 8 && t is DataTemplateSelector s; i++) t = s.SelectTemplate(item, container);
            return t;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var result = OnSelectTemplate(item, container);
            if (result is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return result;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate() { }
        public ControlTemplate(Type type) : base(type) { }
        public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
    }

    internal static class TemplateHost
    {
        // Instantiates a control template for owner; returns the new root (already parented).
        public static Element Apply(Element owner, Element oldRoot, ControlTemplate template)
        {
            if (oldRoot != null) { owner.RemoveLogicalChild(oldRoot); oldRoot.TemplateOwner = null; }
            if (template == null) return null;
            var root = template.CreateContent() as Element;
            if (root == null) return null;
            root.TemplateOwner = owner;
            owner.AddLogicalChild(root);
            return root;
        }
    }

    public class TemplatedView : Layout
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedView), null,
            propertyChanged: (b, o, n) => { var v = (TemplatedView)b; v.TemplateRoot = TemplateHost.Apply(v, v.TemplateRoot, (ControlTemplate)n); });

        internal Element TemplateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        /// <summary>
        /// Nothing in this stub calls this method, including when ControlTemplate changes, whereas
        /// Xamarin.Forms calls it after a control template has been applied.
        /// </summary>
        protected virtual void OnApplyTemplate() { }
        protected object GetTemplateChild(string name) => TemplateRoot?.FindByName<object>(name);
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : TemplatedView
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanging: (b, o, n) => ((ContentView)b).RemoveLogicalChild(o as Element),
            propertyChanged: (b, o, n) => ((ContentView)b).AddLogicalChild(n as Element));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> VisualChildren
            => TemplateRoot != null ? new[] { TemplateRoot } : Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1.0f);

        public Frame() { Padding = new Thickness(20); }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ContentPresenter : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPresenter), null);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> VisualChildren
        {
            get
            {
                var content = Content;
                if (content == null)
                    for (Element e = this; e != null; e = e.Parent)
                        if (e.TemplateOwner != null) { content = (e.TemplateOwner as ContentView)?.Content ?? (e.TemplateOwner as ContentPage)?.Content; break; }
                return content == null ? Enumerable.Empty<Element>() : new Element[] { content };
            }
        }
    }

    // ---- BindableLayout ----

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Attach((Layout<View>)b, o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Regenerate((Layout<View>)b));
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.CreateAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Regenerate((Layout<View>)b));

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Layout<View>, NotifyCollectionChangedEventHandler> handlers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Layout<View>, NotifyCollectionChangedEventHandler>();

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplateSelector GetItemTemplateSelector(BindableObject b) => (DataTemplateSelector)b.GetValue(ItemTemplateSelectorProperty);
        public static void SetItemTemplateSelector(BindableObject b, DataTemplateSelector value) => b.SetValue(ItemTemplateSelectorProperty, value);

        static void Attach(Layout<View> layout, INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null && handlers.TryGetValue(layout, out var old)) { oldSource.CollectionChanged -= old; handlers.Remove(layout); }
            if (newSource != null)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => Regenerate(layout);
                handlers.Add(layout, h);
                newSource.CollectionChanged += h;
            }
            Regenerate(layout);
        }

        /// <summary>
        /// Every change to ItemsSource, ItemTemplate, ItemTemplateSelector or the source's contents
        /// clears all children and rebuilds one view per item. In Xamarin.Forms, collection changes
        /// such as add, remove, replace and move are applied to the existing children one by one.
        /// </summary>
        static void Regenerate(Layout<View> layout)
        {
            layout.Children.Clear();
            var source = GetItemsSource(layout);
            if (source == null) return;
            var template = (DataTemplate)GetItemTemplateSelector(layout) ?? GetItemTemplate(layout);
            foreach (var item in source)
            {
                View view;
                var t = template == null ? null : DataTemplate.Resolve(template, item, layout);
                if (t != null) { var content = t.CreateContent(); view = content as View ?? (content as ViewCell)?.View; }
                else view = new Label { Text = item?.ToString() };
                if (view == null) continue;
                view.BindingContext = item;
                layout.Children.Add(view);
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }
}
