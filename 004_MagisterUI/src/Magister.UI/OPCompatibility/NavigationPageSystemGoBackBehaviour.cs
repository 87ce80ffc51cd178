/*
 * A Prism behavior that, while attached to a NavigationPage, reports each pop to a callback. The
 * callback receives the page that was removed and the page now on top.
 */
using System;
using Prism.Behaviors;
using Xamarin.Forms;

namespace Magister.UI.OPCompatibility
{
    public class NavigationPageSystemGoBackBehavior : BehaviorBase<NavigationPage>
    {
        private readonly Action<(Page removedPage, Page currentPage)> onPopped;

        public NavigationPageSystemGoBackBehavior(Action<(Page removedPage, Page currentPage)> onPopped) =>
            this.onPopped = onPopped;

        protected override void OnAttachedTo(NavigationPage bindable)
        {
            // The handler is subscribed on attach and removed on detach, so a detached behavior no
            // longer calls onPopped.
            bindable.Popped += NavigationPage_Popped;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(NavigationPage bindable)
        {
            bindable.Popped -= NavigationPage_Popped;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// AssociatedObject is the page this behavior is attached to. At Popped time, its
        /// CurrentPage is already the page that has become visible.
        /// </summary>
        private void NavigationPage_Popped(object sender, NavigationEventArgs e) =>
            onPopped((e.Page, AssociatedObject.CurrentPage));
    }
}
