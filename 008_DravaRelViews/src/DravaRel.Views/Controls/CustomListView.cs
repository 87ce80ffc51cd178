/*
 * A ListView that uses RecycleElement caching by default and can clear the selection after taps.
 * It also buffers a scroll-to-group request until a handler is assigned to ScrollToGroupAction.
 * Assigning the handler replays the buffered request once. Only the latest buffered request
 * survives, because each call made without a handler overwrites the previous one.
 */
using System;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class CustomListView : ListView
    {
        public CustomListView()
            : this(ListViewCachingStrategy.RecycleElement)
        {
        }

        /// <summary>
        /// Subclasses can choose another caching strategy; both constructor paths subscribe to
        /// ItemTapped.
        /// </summary>
        protected CustomListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            ItemTapped += OnItemTapped;
        }

        public static readonly BindableProperty DisableSelectionProperty =
            BindableProperty.Create(
                nameof(DisableSelection),
                typeof(bool),
                typeof(CustomListView),
                default(bool));

        public bool DisableSelection
        {
            get
            {
                return (bool)GetValue(DisableSelectionProperty);
            }
            set
            {
                SetValue(DisableSelectionProperty, value);
            }
        }

        /// <summary>
        /// Holds at most one request; it stays null whenever a handler was present at call time.
        /// </summary>
        private (object Group, object Item, bool Animate)? pendingScrollToGroup;
        private Action<object, object, bool> scrollToGroupAction;
        public Action<object, object, bool> ScrollToGroupAction
        {
            get
            {
                return scrollToGroupAction;
            }

            set
            {
                // The action is stored before replaying, so ScrollToGroup sees a handler and
                // invokes it instead of buffering the request again. Pending is cleared first, so
                // the request runs only once.
                scrollToGroupAction = value;
                if (pendingScrollToGroup.HasValue)
                {
                    var pending = pendingScrollToGroup.Value;
                    pendingScrollToGroup = null;
                    ScrollToGroup(pending.Group, pending.Item, pending.Animate);
                }
            }
        }

        public void ScrollToGroup(object group, object item, bool animate = true)
        {
            if (ScrollToGroupAction == null)
            {
                pendingScrollToGroup = (group, item, animate);
                return;
            }

            ScrollToGroupAction?.Invoke(group, item, animate);
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // With DisableSelection set, a tapped row's selection is cleared right away. Taps with
            // a null item are skipped, and a NullReferenceException thrown while clearing is
            // swallowed.
            if (DisableSelection)
            {
                if (e.Item == null)
                {
                    return;
                }

                try
                {
                    SelectedItem = null;
                }
                catch (NullReferenceException)
                {
                }
            }
        }
    }
}
