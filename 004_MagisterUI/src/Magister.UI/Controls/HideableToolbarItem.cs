/*
 * ToolbarItem that hides or shows itself by removing itself from, or adding itself back to, the
 * ToolbarItems of the page set in Pagina. It follows IsVisible and takes its binding context from
 * that page.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool),
            typeof(HideableToolbarItem), true, propertyChanged: (b, o, n) => ((HideableToolbarItem) b).UpdateVisibility());

        private Page pagina;
        /// <summary>
        /// Set only when this item removed itself. A later IsVisible of true adds the item back
        /// only in that case, so an item that was never hidden is not added a second time.
        /// </summary>
        private bool hidden;

        public bool IsVisible
        {
            get => (bool) GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public Page Pagina
        {
            get => pagina;
            set
            {
                pagina = value;
                if (pagina != null)
                {
                    BindingContext = pagina.BindingContext;
                    // Copies the page's binding context so IsVisible bindings follow the page's
                    // view model. Checking again on Appearing reapplies the state each time the
                    // page is shown.
                    pagina.BindingContextChanged += (s, e) => BindingContext = pagina?.BindingContext;
                    pagina.Appearing += (s, e) => UpdateVisibility();
                }
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Does nothing until a page is set. After that, IsVisible false removes the item from the
        /// toolbar.
        /// </summary>
        private void UpdateVisibility()
        {
            if (pagina == null)
                return;

            if (!IsVisible)
            {
                hidden = true;
                pagina.ToolbarItems.Remove(this);
            }
            else if (hidden)
            {
                hidden = false;
                if (!pagina.ToolbarItems.Contains(this))
                    pagina.ToolbarItems.Add(this);
            }
        }
    }
}
