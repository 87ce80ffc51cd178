/*
 * Code-behind for an appointments list page that reports the earliest date among the list entries
 * currently on screen. Appearing and disappearing entries are added to or removed from a tracker.
 * The view model reads the tracker through a delegate. When the view model requests a scroll, the
 * tracked set is reset to the scroll target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Utils.Services;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Interfaces;
using Xamarin.Forms;

namespace DravaRel.Views.Pages
{
    public partial class AfsprakenPage : ContentPage
    {
        private ITopVisibleDateManager visibleTopDateManager;

        public AfsprakenPage()
        {
            InitializeComponent();
            
            // On iOS the tracker counts groups by their day. Elsewhere it counts single
            // appointments by start time and skips multi-day ones. Entries of the other type are
            // ignored by the tracker.
            visibleTopDateManager = Device.RuntimePlatform == "iOS"
                ? new TopVisibleDateManager<AfsprakenGroep>(x => x.Day, x => true, () => AppDateTime.Now)
                : (ITopVisibleDateManager)new TopVisibleDateManager<Afspraak>(x => x.Period.Begin, x => !x.Period.IsMultiDay, () => AppDateTime.Now);

            listview.ItemAppearing += (s,e) => {
                visibleTopDateManager.ItemAdd(e.Item);
            };

            listview.ItemDisappearing += (o,e) => {
                visibleTopDateManager.ItemRemove(e.Item);
            };

            if (BindingContext is AfsprakenViewModel model) {
                // The lambda reads the property on every call, so the view model always gets the
                // current value.
                model.GetCurrentVisibleDateTime = () => visibleTopDateManager.GetCurrentVisibleDate;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (BindingContext is IHasGroupScrollCallback<AfsprakenGroep, Afspraak> model) {
                model.InvokeScrollAction = ScrollTo;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void ScrollTo((AfsprakenGroep groep, Afspraak afspraak, bool animate) action)
        {
            listview.ScrollToGroup(action.groep, action.afspraak, action.animate);
            
            // After a programmatic scroll the appear/disappear history no longer matches the
            // screen. The set is replaced with the target, and the tracker keeps whichever of the
            // two matches its type.
            visibleTopDateManager.ClearItems();
            visibleTopDateManager.ItemAdd(action.groep);
            visibleTopDateManager.ItemAdd(action.afspraak);
        }
        
        public interface ITopVisibleDateManager
        {
            DateTime GetCurrentVisibleDate { get; }

            void ItemAdd(object item);
            void ItemRemove(object item);
            void ClearItems();
        }

        public class TopVisibleDateManager<T> : ITopVisibleDateManager
            where T : class
        {
            private readonly List<T> currentVisibleItems = new List<T>();
            private readonly Func<DateTime> getDate;

            public TopVisibleDateManager(Func<T, DateTime> dateSelector, Func<T, bool> filterPredicate, Func<DateTime> defaultDateTime)
            {
                // The result is the minimum date among tracked entries that pass the filter.
                // Starts at 9:00 and 11:00 give 9:00. An empty or fully filtered set gives the
                // default time, read at each call.
                getDate = () => currentVisibleItems.Where(filterPredicate).Select(dateSelector).DefaultIfEmpty(defaultDateTime.Invoke()).Min();
            }

            public DateTime GetCurrentVisibleDate => getDate.Invoke();

            public void ItemAdd(object item)
            {
                // Each entry is stored at most once, so repeated appear events add nothing.
                if (item is T t && !currentVisibleItems.Contains(t)) {
                    currentVisibleItems.Add(t);
                }
            }

            public void ItemRemove(object item)
            {
                if (item is T t && currentVisibleItems.Contains(t)) {
                    currentVisibleItems.Remove(t);
                }
            }

            public void ClearItems()
            {
                currentVisibleItems.Clear();
            }
        }
    }
}
