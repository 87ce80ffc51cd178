/*
 * A tappable menu row that shows an icon label and a text label, copying its bindable properties
 * onto those two child labels through property-changed callbacks. The constructor attaches a
 * XamEffects tap command, so every tap on the grid reaches OnItemTapped. That method posts a
 * delayed close of the nearest enclosing SideContextMenuView to the main thread, then runs
 * TapCommand with TapCommandParameter right away if it can execute. The command therefore runs
 * before the menu closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Controls
{
    public partial class ContextMenuItem : Grid
    {
        [Obsolete]
        public ContextMenuItem()
        {
            // The callbacks below write to the `text` and `icon` children, which exist only after
            // this call.
            InitializeComponent();

            var tapCommand = new Command(OnItemTapped);
            // Registering the tap through XamEffects makes OnItemTapped the single handler for
            // taps anywhere on this grid.
            XamEffects.Commands.SetTap(this, tapCommand);
        }

        /// <summary>
        /// The callback runs only when the value changes, so the text label keeps its markup value
        /// until Text is set to something other than the empty default.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(ContextMenuItem), string.Empty,
                propertyChanged: TextPropertyChanged);

        /// <summary>
        /// One color drives both labels, so the icon and the text always share TextColor.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(ContextMenuItem), Colors.Grey900,
                propertyChanged: TextColorPropertyChanged);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(string), typeof(ContextMenuItem), string.Empty,
                propertyChanged: IconPropertyChanged);

        /// <summary>
        /// TapCommand and its parameter have no change callbacks; both are read only when a tap
        /// happens.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(
                nameof(TapCommand),
                typeof(ICommand),
                typeof(ContextMenuItem));

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(
                nameof(TapCommandParameter),
                typeof(object),
                typeof(ContextMenuItem));

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public ICommand TapCommand
        {
            get
            {
                return (ICommand)GetValue(TapCommandProperty);
            }
            set
            {
                SetValue(TapCommandProperty, value);
            }
        }

        public object TapCommandParameter
        {
            get
            {
                return GetValue(TapCommandParameterProperty);
            }
            set
            {
                SetValue(TapCommandParameterProperty, value);
            }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The `as` cast plus null check skips any object that is not a ContextMenuItem.
            var menuItem = bindable as ContextMenuItem;

            if (menuItem != null)
                menuItem.text.Text = menuItem.Text;
        }

        private static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var menuItem = bindable as ContextMenuItem;

            if (menuItem != null)
                menuItem.icon.Text = menuItem.Icon;
        }

        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var menuItem = bindable as ContextMenuItem;

            if (menuItem != null)
            {
                menuItem.icon.TextColor = menuItem.TextColor;
                menuItem.text.TextColor = menuItem.TextColor;
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns the first element that is a T, or null once the
        /// root is passed. For example, an item inside a StackLayout inside a SideContextMenuView
        /// is found after two steps.
        /// </summary>
        private T GetParent<T>(Element element) where T : Element
        {
            while (element != null && !(element is T))
                element = element.Parent;
            return (T)element;
        }

        [Obsolete]
        private void OnItemTapped()
        {
            // The close is posted and waits 100 ms, while the command check below runs
            // synchronously, so the command executes before the menu closes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);

                var contextMenu = this.GetParent<ContextMenu.Views.SideContextMenuView>(this.Parent);

                contextMenu.ForceClose(true);
            });

            // CanExecute gets the same parameter that Execute receives; with no TapCommand, a tap
            // only closes the menu.
            if (TapCommand != null && TapCommand.CanExecute(TapCommandParameter))
            {
                TapCommand.Execute(TapCommandParameter);
            }
        }
    }
}
