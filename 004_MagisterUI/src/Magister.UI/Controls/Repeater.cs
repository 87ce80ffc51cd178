/*
 * Shows each item of a bound collection as a child of a StackLayout, built from a DataTemplate,
 * with no scrolling or cell recycling. Any change of ItemsSource or ItemTemplate, or of an
 * observable collection's contents, clears all children and builds them again, so the work grows
 * with the list size on every change. HorizontalScrollView wraps a horizontal Repeater in a
 * ScrollView and passes its two properties on to it.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class Repeater : StackLayout
    {
        /// <summary>
        /// The old collection is passed along so its CollectionChanged handler can be removed
        /// before subscribing to the new one.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(Repeater), null, propertyChanged: (b, o, n) => ((Repeater) b).OnItemsSourceChanged((IEnumerable) o, (IEnumerable) n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(Repeater), null, propertyChanged: (b, o, n) => ((Repeater) b).Fill());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Unsubscribing means edits to a collection that is no longer bound do not rebuild
            // this layout.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Fill();
        }

        /// <summary>
        /// Ignores the kind of change (add, remove, move, reset) and rebuilds every child.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Fill();

        private void Fill()
        {
            // Clearing first means a null source or template leaves the layout empty rather than
            // showing old views.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                var view = CreateView(ItemTemplate, item, this);
                if (view != null)
                    Children.Add(view);
            }
        }

        /// <summary>
        /// A DataTemplateSelector picks a template for each item. For a ViewCell, its View is taken
        /// out so cell templates also work here. Any other content that is not a View gives null,
        /// and Fill skips it. The item becomes the view's BindingContext.
        /// </summary>
        internal static View CreateView(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);

            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view != null)
                view.BindingContext = item;
            return view;
        }
    }

    public class HorizontalScrollView : ScrollView
    {
        /// <summary>
        /// These callbacks write directly to the inner Repeater, which gets values only when these
        /// properties change from their null defaults.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(HorizontalScrollView), null, propertyChanged: (b, o, n) => ((HorizontalScrollView) b).items.ItemsSource = (IEnumerable) n);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(HorizontalScrollView), null, propertyChanged: (b, o, n) => ((HorizontalScrollView) b).items.ItemTemplate = (DataTemplate) n);

        private readonly Repeater items = new Repeater { Orientation = StackOrientation.Horizontal };

        public HorizontalScrollView()
        {
            Content = items;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
