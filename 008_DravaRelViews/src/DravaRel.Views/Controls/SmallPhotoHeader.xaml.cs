/*
 * Stack layout control that loads its compiled XAML in the constructor and holds a Persoon in a
 * bindable property, so its markup and callers can bind to it.
 */
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile),]
    public partial class SmallPhotoHeader : StackLayout
    {
        /// <summary>
        /// Defaults to null and binds one-way, so values flow from the binding source into the
        /// control only.
        /// </summary>
        public static readonly BindableProperty PersoonProperty = BindableProperty.Create(
            nameof(Persoon), typeof(Persoon), typeof(SmallPhotoHeader), null, BindingMode.OneWay);

        public Persoon Persoon
        {
            get => (Persoon) this.GetValue(PersoonProperty);
            set => this.SetValue(PersoonProperty, value);
        }

        public SmallPhotoHeader()
        {
            this.InitializeComponent();
        }
    }
}
