// Stand-in for Xamarin.Forms (not served): cells, ListView (templates, selectors, grouping, selection, taps,
// pull-to-refresh) and CollectionView; items are realized through their templates when the screen is read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms cells, ListView and CollectionView without a renderer. Reading
    /// RealizedRows or RealizedItems builds one child per item through the templates, and keeps a
    /// child as long as its item stays in the source by reference. Changing the source, a template
    /// or an observed collection only marks the list dirty; nothing is built until the rows are
    /// read again. ScrollDown and SendItemTapped stand in for the user, so ItemAppearing, selection
    /// and ItemTapped are raised from code rather than from a platform list.
    /// </summary>
    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex) { Item = item; ItemIndex = itemIndex; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        readonly ObservableCollection<MenuItem> contextActions = new ObservableCollection<MenuItem>();
        double height = -1;

        protected Cell()
        {
            contextActions.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (MenuItem m in e.OldItems) RemoveLogicalChild(m);
                if (e.NewItems != null) foreach (MenuItem m in e.NewItems) AddLogicalChild(m);
            };
        }

        public IList<MenuItem> ContextActions => contextActions;
        public bool HasContextActions => contextActions.Count > 0;
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get => height; set { height = value; OnPropertyChanged(); } }
        public double RenderHeight => height;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler Tapped;
        public event EventHandler ForceUpdateSizeRequested;

        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);

        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
        public void SendTapped() => OnTapped();
        public void ForceUpdateSize() => ForceUpdateSizeRequested?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                if (ReferenceEquals(view, value)) return;
                OnPropertyChanging();
                if (view != null) RemoveLogicalChild(view);
                view = value;
                if (view != null) AddLogicalChild(view);
                OnPropertyChanged();
            }
        }
    }

    // Realizes items through a template into children of the container (one per item, reused by reference).
    internal sealed class ItemRealizer
    {
        readonly Element owner;
        List<(object item, Element content, bool header)> rows = new List<(object, Element, bool)>();
        public bool Dirty = true;

        public ItemRealizer(Element owner) { this.owner = owner; }

        public List<(object item, Element content, bool header)> Rows(Func<List<(object item, bool header)>> items, Func<object, bool, Element> create, Action<Element, object, int> appeared)
        {
            if (!Dirty) return rows;
            Dirty = false;
            var wanted = items();
            var old = rows;
            var result = new List<(object, Element, bool)>();
            var reusable = old.ToList();
            for (int i = 0; i < wanted.Count; i++)
            {
                var (item, header) = wanted[i];
                int found = reusable.FindIndex(r => ReferenceEquals(r.item, item) && r.header == header && (item != null || r.item == null));
                if (found >= 0) { result.Add(reusable[found]); reusable.RemoveAt(found); continue; }
                var content = create(item, header);
                if (content == null) continue;
                content.BindingContext = item;
                owner.AddLogicalChild(content);
                result.Add((item, content, header));
                appeared?.Invoke(content, item, i);
            }
            foreach (var r in reusable) { (r.content as Cell)?.SendDisappearing(); owner.RemoveLogicalChild(r.content); }
            rows = result;
            return rows;
        }

        public IEnumerable<Element> Contents => rows.Select(r => r.content);
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Invalidate());

        internal readonly ItemRealizer Realizer;

        internal ItemsView() { Realizer = new ItemRealizer(this); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        protected abstract TVisual CreateDefault(object item);

        internal void Invalidate() { Realizer.Dirty = true; OnPropertyChanged("Items"); }

        readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) { Rewatch(); Invalidate(); }

        internal void Rewatch()
        {
            foreach (var w in watched) w.CollectionChanged -= OnCollectionChanged;
            watched.Clear();
            var source = ItemsSource;
            if (source is INotifyCollectionChanged ncc) watched.Add(ncc);
            if (source != null && IsGrouped)
                foreach (var group in source) if (group is INotifyCollectionChanged g) watched.Add(g);
            foreach (var w in watched) w.CollectionChanged += OnCollectionChanged;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { if (IsGrouped) Rewatch(); Invalidate(); }

        internal virtual bool IsGrouped => false;

        internal TVisual CreateFor(object item)
        {
            var template = ItemTemplate == null ? null : DataTemplate.Resolve(ItemTemplate, item, this);
            if (template == null) return CreateDefault(item);
            return template.CreateContent() as TVisual;
        }

        internal override void OnTreeRefreshed() { }
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView), false,
            propertyChanged: (b, o, n) => { ((ListView)b).Rewatch(); ((ListView)b).Invalidate(); });
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Invalidate());
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
        public static readonly BindableProperty RefreshControlColorProperty = BindableProperty.Create(nameof(RefreshControlColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null);

        BindingBase groupDisplayBinding, groupShortNameBinding;

        public ListView() { }
        public ListView(ListViewCachingStrategy strategy) { CachingStrategy = strategy; }

        public ListViewCachingStrategy CachingStrategy { get; private set; }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public bool IsGroupingEnabled { get => (bool)GetValue(IsGroupingEnabledProperty); set => SetValue(IsGroupingEnabledProperty, value); }
        /// <summary>
        /// Unlike the TemplatedItemsList of Xamarin.Forms, this snapshot holds only the
        /// ItemsSource, with no realized cells or groups.
        /// </summary>
        public TemplatedItemsSnap TemplatedItems => new TemplatedItemsSnap { ItemsSource = ItemsSource };
        public class TemplatedItemsSnap { public System.Collections.IEnumerable ItemsSource { get; set; } }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public Color RefreshControlColor { get => (Color)GetValue(RefreshControlColorProperty); set => SetValue(RefreshControlColorProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public BindingBase GroupDisplayBinding { get => groupDisplayBinding; set { groupDisplayBinding = value; Invalidate(); } }
        public BindingBase GroupShortNameBinding { get => groupShortNameBinding; set => groupShortNameBinding = value; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ItemVisibilityEventArgs> ItemDisappearing;
        public event EventHandler Refreshing;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        internal override bool IsGrouped => IsGroupingEnabled;

        /// <summary>
        /// Xamarin.Forms fills an untemplated row with a TextCell showing the item's ToString();
        /// this stub gives a ViewCell around a Label bound to ".".
        /// </summary>
        protected override Cell CreateDefault(object item)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding("."));
            return new ViewCell { View = label };
        }

        // A phone shows this many rows at once, from the first one on screen (it moves when the user scrolls).
        const int RowsOnScreen = 15;
        int firstOnScreen;

        // The rows on screen: (item, cell, isGroupHeader), in order. A row (a group header too) appears when it is in view.
        public IReadOnlyList<(object Item, Cell Cell, bool IsGroupHeader)> RealizedRows
            => Realizer.Rows(Items, Create, (c, item, i) =>
            {
                (c as Cell)?.SendAppearing();
                if (i >= firstOnScreen && i < firstOnScreen + RowsOnScreen) ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, i));
            }).Select(r => (r.item, (Cell)r.content, r.header)).ToList();

        // Host helper: the user scrolls down a screen; the rows that come into view appear. False: the last rows show already.
        public bool ScrollDown()
        {
            var rows = RealizedRows;
            int below = firstOnScreen + RowsOnScreen;
            if (below >= rows.Count) return false;
            firstOnScreen = Math.Min(below, rows.Count - RowsOnScreen);
            for (int i = below; i < rows.Count && i < firstOnScreen + RowsOnScreen; i++)
            {
                rows[i].Cell?.SendAppearing();
                ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(rows[i].Item, i));
            }
            return true;
        }

        internal override IEnumerable<Element> VisualChildren => RealizedRows.Select(r => r.Cell);

        List<(object, bool)> Items()
        {
            var list = new List<(object, bool)>();
            var source = ItemsSource;
            if (source == null) return list;
            foreach (var item in source)
            {
                if (IsGroupingEnabled)
                {
                    list.Add((item, true));
                    if (item is IEnumerable group && !(item is string)) foreach (var child in group) list.Add((child, false));
                }
                else list.Add((item, false));
            }
            return list;
        }

        Element Create(object item, bool header)
        {
            if (!header) return CreateFor(item);
            if (GroupHeaderTemplate != null) return DataTemplate.Resolve(GroupHeaderTemplate, item, this)?.CreateContent() as Cell;
            var label = new Label();
            if (groupDisplayBinding != null) label.SetBinding(Label.TextProperty, groupDisplayBinding);
            else return null;
            return new ViewCell { View = label };
        }

        void OnSelectedItemChanged(object item)
        {
            int index = -1, i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) { index = i; break; } i++; }
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }

        // Host helper: the user taps the row of item.
        public void SendItemTapped(object item)
        {
            var row = RealizedRows.FirstOrDefault(r => !r.IsGroupHeader && ReferenceEquals(r.Item, item));
            object group = null;
            int index = 0;
            foreach (var r in RealizedRows)
            {
                if (r.IsGroupHeader) { group = r.Item; index = 0; continue; }
                if (ReferenceEquals(r.Item, item)) break;
                index++;
            }
            if (row.Cell != null && !row.Cell.IsEnabled) return;
            row.Cell?.SendTapped();
            if (SelectionMode != ListViewSelectionMode.None) SetValueFromUser(SelectedItemProperty, item);
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, index));
        }

        // Whether the command may run is asked before the list shows it refreshes (a command that refuses while
        // refreshing still runs).
        public void BeginRefresh()
        {
            var command = RefreshCommand;
            if (!IsPullToRefreshEnabled && command == null || command != null && !command.CanExecute(null)) return;
            IsRefreshing = true;
            command?.Execute(null);
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        public void EndRefresh() => IsRefreshing = false;

        /// <summary>
        /// Unlike Xamarin.Forms, both overloads ignore the item, group and position and at once
        /// raise Scrolled at offset 0,0; firstOnScreen and ItemAppearing do not change.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) => Scrolled?.Invoke(this, new ScrolledEventArgs(0, 0));
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated) => Scrolled?.Invoke(this, new ScrolledEventArgs(0, 0));

        internal void SendItemDisappearing(object item, int index) => ItemDisappearing?.Invoke(this, new ItemVisibilityEventArgs(item, index));
    }

    // ---- CollectionView ----

    public interface IItemsLayout { }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public double ItemSpacing { get; set; }
    }

    public class GridItemsLayout : ItemsLayout
    {
        /// <summary>
        /// Xamarin.Forms rejects a Span below 1; this stub accepts any value.
        /// </summary>
        public static readonly BindableProperty SpanProperty = BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1);
        public GridItemsLayout([Parameter("Orientation")] ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, [Parameter("Orientation")] ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get => (int)GetValue(SpanProperty); set => SetValue(SpanProperty, value); }
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).OnSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).realizer.Dirty = true);
        /// <summary>
        /// RealizedItems never shows EmptyView or EmptyViewTemplate for an empty source, unlike
        /// Xamarin.Forms, which displays it.
        /// </summary>
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null);
        public static readonly BindableProperty EmptyViewTemplateProperty = BindableProperty.Create(nameof(EmptyViewTemplate), typeof(DataTemplate), typeof(ItemsView), null);
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView), null);

        readonly ItemRealizer realizer;

        internal ItemsView() { realizer = new ItemRealizer(this); }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public DataTemplate EmptyViewTemplate { get => (DataTemplate)GetValue(EmptyViewTemplateProperty); set => SetValue(EmptyViewTemplateProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }

        /// <summary>
        /// Nothing in this stub raises this event or runs RemainingItemsThresholdReachedCommand,
        /// whereas Xamarin.Forms fires them as scrolling nears the end.
        /// </summary>
        public event EventHandler RemainingItemsThresholdReached;

        void OnSourceChanged(IEnumerable o, IEnumerable n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= OnCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += OnCollectionChanged;
            realizer.Dirty = true;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => realizer.Dirty = true;

        /// <summary>
        /// IsGrouped and GroupHeaderTemplate are ignored here: the source is realized as a flat
        /// list, so with grouping each group becomes a single item, not a header and its children
        /// as in Xamarin.Forms.
        /// </summary>
        public IReadOnlyList<(object Item, View View)> RealizedItems
            => realizer.Rows(() => (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(i => (i, false)).ToList(), (item, header) =>
            {
                var template = ItemTemplate == null ? null : DataTemplate.Resolve(ItemTemplate, item, this);
                if (template == null) { var l = new Label(); l.SetBinding(Label.TextProperty, new Binding(".")); return l; }
                var content = template.CreateContent();
                return content as View ?? (content as ViewCell)?.View;
            }, null).Select(r => (r.item, (View)r.content)).ToList();

        internal override IEnumerable<Element> VisualChildren => RealizedItems.Select(r => (Element)r.View);

        /// <summary>
        /// Both overloads do nothing in this stub, while Xamarin.Forms asks the platform to scroll
        /// and then raises Scrolled.
        /// </summary>
        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => LinearItemsLayout.Vertical);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(StructuredItemsView), null);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(StructuredItemsView), null);
        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
    }

    public class GroupableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView), false);
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null);
        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    }

    public class CollectionView : GroupableItemsView { }
}
