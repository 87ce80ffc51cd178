/*
 * A Xamarin.Forms content view that holds one bindable Toets value, which a parent can set
 * directly or supply through a data binding.
 */
namespace DravaRel.Views.Views.ToetsenWidgets {

    public partial class ToetsDetailHeaderView : global::Xamarin.Forms.ContentView {

        public ToetsDetailHeaderView() {
            // Builds the child controls declared in the view's XAML markup, so it must run before
            // any of them are used.
            InitializeComponent();
        }

        /// <summary>
        /// Registers "Toets" with a default binding mode of OneWay and a default of default(Toets),
        /// with no validation, change or coercion callbacks.
        /// </summary>
        public static readonly global::Xamarin.Forms.BindableProperty ToetsProperty = global::Xamarin.Forms.BindableProperty.Create("Toets", typeof(global::DravaRel.Models.Entities.Cijfers.Toets), typeof(global::DravaRel.Views.Views.ToetsenWidgets.ToetsDetailHeaderView), default(global::DravaRel.Models.Entities.Cijfers.Toets), global::Xamarin.Forms.BindingMode.OneWay, ((global::Xamarin.Forms.BindableProperty.ValidateValueDelegate)(null)), ((global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate)(null)), ((global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate)(null)), ((global::Xamarin.Forms.BindableProperty.CoerceValueDelegate)(null)), ((global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate)(null)));

        public global::DravaRel.Models.Entities.Cijfers.Toets Toets {
            get {
                // Both accessors go through the bindable property store, so values set by bindings
                // show up here and writes raise change notifications.
                return ((global::DravaRel.Models.Entities.Cijfers.Toets)(base.GetValue(global::DravaRel.Views.Views.ToetsenWidgets.ToetsDetailHeaderView.ToetsProperty)));
            }
            set {
                base.SetValue(global::DravaRel.Views.Views.ToetsenWidgets.ToetsDetailHeaderView.ToetsProperty, value);
            }
        }
    }
}
