/*
 * Lets shared CustomListView code scroll a grouped list to a group on Android. When the renderer
 * is attached, it gives the element a ScrollToGroupAction delegate and clears that delegate on the
 * element it is detached from. The delegate runs on the main thread, counts flat rows up to the
 * target group, and either scrolls the native list smoothly or jumps straight to the row.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using Collections = System.Collections.Generic;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

[assembly: ExportRenderer(typeof(CustomListView), typeof(CustomListViewRenderer))]

namespace DravaRel.Android.Shared.Renderers
{
    public class CustomListViewRenderer : ListViewRenderer
    {
        public CustomListViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // Clearing the old element's action stops a replaced element from calling back into
            // this renderer.
            var old = (e.OldElement as CustomListView);
            if (old != null)
                old.ScrollToGroupAction = null;

            var listView = (e.NewElement as CustomListView);
            if (listView != null)
                listView.ScrollToGroupAction = new Action<object, object, bool>(OnScrollToGroup);
        }

        private void OnScrollToGroup(object group, object item, bool animate)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Create a running total of the position of the group header
                    var position = 0;
                    if (Element.IsGroupingEnabled)
                    {
                        // Each group before the target adds one header row plus its item count,
                        // and a group that is not an ICollection adds only its header. The match
                        // is a reference comparison on object.
                        foreach (var g in Element.TemplatedItems.ItemsSource)
                        {
                            // Is this the target group
                            if (g == group)
                                break;

                            // Add on this group
                            position++;
                            var collection = g as System.Collections.ICollection;
                            if (collection != null)
                                position += collection.Count;
                        }
                        // Example: with groups of 3 and 2 items ahead of the target, the loop
                        // gives (1+3)+(1+2)=7, and this step makes the scroll position 8.
                        position++;

                        if (animate)
                        {
                            Control.SmoothScrollToPosition(position);
                        }
                        else
                        {
                            // A zero-velocity fling comes before SetSelection, which jumps to the
                            // row without animation.
                            Control.Fling(0);
                            Control.SetSelection(position);
                        }
                    }
                }
                catch (NullReferenceException)
                {
                }
            });
        }
    }
}
