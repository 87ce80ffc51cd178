// Stand-in for ContextMenu (SideContextMenuView; not served): shows View; Open() places the view built from
// ContextTemplate beside it (what a swipe does on a phone) and ForceClose() hides it again.
using Xamarin.Forms;

namespace ContextMenu.Views
{
    public class SideContextMenuView : ContentView
    {
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(SideContextMenuView), null,
                propertyChanged: (b, o, n) => ((SideContextMenuView)b).Show());

        public static readonly BindableProperty ContextTemplateProperty =
            BindableProperty.Create(nameof(ContextTemplate), typeof(DataTemplate), typeof(SideContextMenuView));

        public View View { get => (View)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
        public DataTemplate ContextTemplate { get => (DataTemplate)GetValue(ContextTemplateProperty); set => SetValue(ContextTemplateProperty, value); }

        public bool IsOpen { get; private set; }

        public void Open()
        {
            IsOpen = true;
            Show();
        }

        /// <summary>
        /// animated is ignored here and the menu goes at once, unlike the library, which can
        /// animate the close.
        /// </summary>
        public void ForceClose(bool animated = true)
        {
            IsOpen = false;
            Show();
        }

        private void Show()
        {
            var main = View;
            if (!IsOpen || ContextTemplate == null)
            {
                Content = main;
                return;
            }
            Content = null;
            var created = ContextTemplate.CreateContent();
            var menu = created as View ?? (created as ViewCell)?.View;
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            if (main != null)
                row.Children.Add(main);
            if (menu != null)
                row.Children.Add(menu);
            Content = row;
        }
    }
}
