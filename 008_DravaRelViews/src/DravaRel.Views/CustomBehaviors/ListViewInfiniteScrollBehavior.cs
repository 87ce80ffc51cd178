/*
 * Behavior that asks for more list items when the last item of a ListView scrolls into view. On
 * attach it mirrors the list view's BindingContext so LoadMoreCommand can be bound against the
 * page's view model. It then watches ItemAppearing, and it removes both handlers on detach.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DravaRel.Views.CustomBehaviors
{
    public class ListViewInfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(ListViewInfiniteScrollBehavior));

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        /// <summary>
        /// Kept so the event handlers can reach the list. It is null while the behavior is
        /// detached.
        /// </summary>
        private ListView listView;

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            listView = bindable;
            // Behaviors do not inherit a binding context, so without this copy the LoadMoreCommand
            // binding would have nothing to resolve against.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            listView = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Keeps the copied context in step when the list view's context is replaced later.
        /// </summary>
        private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = listView?.BindingContext;

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // ItemsSource is enumerated to its end each time an item appears. An empty or null
            // source yields no last item, so nothing is loaded.
            var last = listView?.ItemsSource?.Cast<object>().LastOrDefault();
            // The command fires only for the last item and only when CanExecute(true) allows it.
            // This lets the command hold off repeat loads while one is running.
            if (last != null && Equals(e.Item, last) && LoadMoreCommand?.CanExecute(true) == true)
            {
                LoadMoreCommand.Execute(true);
            }
        }
    }
}
