// The host's gestures on the app's screen: a swipe over a list row opens its context menu (a SideContextMenuView
// draws its items beside the row; a cell's context actions are drawn already), a swipe left or right turns a carousel
// or a carousel/tabbed page to its next or previous page, a pull runs the pull-to-refresh of the list on screen, a scroll
// brings the next rows of a list into view.
// Each returns null when done, else why not.
using System;
using System.Collections.Generic;
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using ContextMenu.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Magister.Host
{
    public static class Gestures
    {
        public static string Swipe(Application app, string where)
        {
            if (where == "left" || where == "right")
                return Turn(app, where == "left" ? 1 : -1);
            for (var e = ScreenText.Row(app, where); e != null; e = e.Parent)
            {
                if (e is SideContextMenuView menu)
                {
                    menu.Open();
                    return null;
                }
                if (e is Cell cell)
                    return cell.HasContextActions ? null : "the row \"" + where + "\" has no context menu";
            }
            return "no list row shows \"" + where + "\"";
        }

        public static string Refresh(Application app)
        {
            var list = ScreenText.Visible(app).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled && l.IsEnabled);
            if (list == null) return "no list on screen can be pulled to refresh";
            if (list.RefreshCommand?.CanExecute(null) == false) return "the list does not refresh now";
            list.BeginRefresh();
            return null;
        }

        public static string Scroll(Application app)
        {
            foreach (var list in ScreenText.Visible(app).OfType<ListView>())
                if (list.ScrollDown()) return null;
            return "no list on screen has more rows below";
        }

        private static string Turn(Application app, int step)
        {
            var carousel = ScreenText.Visible(app).OfType<CarouselViewControl>().FirstOrDefault(c => c.IsSwipeEnabled);
            if (carousel != null)
                return Turn(Enumerable.Range(0, carousel.ItemsSource?.Cast<object>().Count() ?? 0).ToList(), carousel.Position, p => carousel.Position = p, step);
            for (Element e = ScreenText.CurrentPage(app); e != null; e = e.Parent)
            {
                if (e is CarouselPage cp) return Turn(cp.Children, cp.CurrentPage, p => cp.CurrentPage = p, step);
                if (e is TabbedPage tp) return Turn(tp.Children, tp.CurrentPage, p => tp.CurrentPage = p, step);
            }
            return "nothing on screen has pages to swipe";
        }

        private static string Turn<T>(IList<T> pages, T current, Action<T> show, int step)
        {
            var i = pages.IndexOf(current) + step;
            if (i < 0 || i >= pages.Count) return "no page " + (step > 0 ? "after" : "before") + " this one";
            show(pages[i]);
            return null;
        }
    }
}
