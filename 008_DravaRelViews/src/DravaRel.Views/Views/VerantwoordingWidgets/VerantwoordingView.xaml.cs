/*
 * A Grid-based view, built from its paired XAML, that exposes one bindable boolean, IsVerantwoord,
 * defaulting to false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DravaRel.Views.Converters;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;

namespace DravaRel.Views.Views.VerantwoordingWidgets
{
    public partial class VerantwoordingView : Grid
    {

        #region -- Public properties --
        /// <summary>
        /// OneWay default binding: values flow from the binding source into the view, but setting
        /// the property on the view does not update the source.
        /// </summary>
        public static readonly BindableProperty IsVerantwoordProperty = BindableProperty.Create(nameof(IsVerantwoord), typeof(bool), typeof(VerantwoordingView), false, BindingMode.OneWay);
        public bool IsVerantwoord
        {
            // Reads and writes go through the bindable-property store, so bindings and styles stay
            // in effect.
            get => (bool)GetValue(IsVerantwoordProperty);
            set => SetValue(IsVerantwoordProperty, value);
        }

        #endregion

        #region -- Constructors --
        public VerantwoordingView()
        {
            // Loads the paired XAML and builds its children; without this call, the view has no
            // content.
            InitializeComponent();
        }

        #endregion
    }
}
