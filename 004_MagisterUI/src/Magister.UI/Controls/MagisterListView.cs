/*
 * ListView that turns a tap into ItemClickCommand with the tapped item and then clears the
 * selection, so rows act like buttons and do not stay highlighted.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class MagisterListView : ListView
    {
        public static readonly BindableProperty ItemClickCommandProperty =
            BindableProperty.Create(nameof(ItemClickCommand), typeof(ICommand), typeof(MagisterListView), null);

        /// <summary>
        /// The parameterless constructor uses RecycleElement, which reuses cells while scrolling.
        /// </summary>
        public MagisterListView() : this(ListViewCachingStrategy.RecycleElement)
        {
        }

        public MagisterListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTapped += OnItemTapped;
        }

        public ICommand ItemClickCommand
        {
            get => (ICommand) GetValue(ItemClickCommandProperty);
            set => SetValue(ItemClickCommandProperty, value);
        }

        /// <summary>
        /// Hides the base SetBinding and returns this list, so bindings can be chained in code.
        /// </summary>
        public new MagisterListView SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            base.SetBinding(targetProperty, binding);
            return this;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null && ItemClickCommand != null && ItemClickCommand.CanExecute(e.Item))
                ItemClickCommand.Execute(e.Item);
            // The selection is cleared whether or not the command ran, so the same row can be
            // tapped again.
            SelectedItem = null;
        }
    }

    public class MagisterListViewNoScroll : MagisterListView
    {
    }

    public class MagisterViewCell : ViewCell
    {
        public Style Style { get; set; }
    }
}
