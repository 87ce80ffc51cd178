/*
 * Splits a header grid into two equal rows, a blue bar and a white bar, whose combined height
 * follows the bindable PhotoHeight, and exposes a Persoon for the XAML to bind against.
 */
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoHeader : Grid
    {
        /// <summary>
        /// Two-way by default, so a binding on this property can write a changed Persoon back to
        /// its source.
        /// </summary>
        public static readonly BindableProperty PersoonProperty =
            BindableProperty.Create(
                nameof(Persoon), typeof(Persoon), typeof(PhotoHeader),
                defaultBindingMode: BindingMode.TwoWay);
        public Persoon Persoon
        {
            get => (Persoon)GetValue(PersoonProperty);
            set => SetValue(PersoonProperty, value);
        }

        public static readonly BindableProperty PhotoHeightProperty =
            BindableProperty.Create(
                nameof(PhotoHeight),
                typeof(double),
                typeof(PhotoHeader),
                defaultValue: 150.0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnPhotoHightpropertyChanged);
        public double PhotoHeight
        {
            get => (double)GetValue(PhotoHeightProperty);
            set => SetValue(PhotoHeightProperty, value);
        }

        /// <summary>
        /// Halves the new height across both rows. For 200, each row becomes 100, converted
        /// implicitly to an absolute GridLength.
        /// </summary>
        private static void OnPhotoHightpropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue)
            {
                var control = (PhotoHeader)bindable;
                control.BlueBarRow.Height = (double)newValue/2;
                control.WhiteBarRow.Height = (double)newValue/2;
            }

        }

        /// <summary>
        /// The default height never passes through the change callback, so the constructor applies
        /// it itself: 150 gives two rows of 75.
        /// </summary>
        public PhotoHeader()
        {
            InitializeComponent();
            BlueBarRow.Height = (double)PhotoHeightProperty.DefaultValue / 2;
            WhiteBarRow.Height = BlueBarRow.Height;
        }
    }
}
