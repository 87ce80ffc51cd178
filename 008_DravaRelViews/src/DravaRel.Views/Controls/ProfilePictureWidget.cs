/*
 * Shows a round profile picture for a bound entity, falling back to a text label or a group icon.
 * Setting Persoon runs OnPersoonChanged, which points the Label and ProfilePicture children at the
 * new value. It then either binds them to a person's photo and initials or fills them directly
 * from a contact. OnSizeAllocated scales the label and group icon font from the smaller side of
 * the allocated area. BorderColor, BorderSize and TextColor are plain bindable properties with no
 * change handlers in this class.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Entities.Personen;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Converters;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Controls
{
    public partial class ProfilePictureWidget : Grid
    {
        public ProfilePictureWidget()
            => InitializeComponent();

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ProfilePictureWidget), Colors.White, BindingMode.TwoWay);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(ProfilePictureWidget), 16d, BindingMode.TwoWay);

        public double BorderSize
        {
            get => (double)GetValue(BorderSizeProperty);
            set => SetValue(BorderSizeProperty, value);
        }

        public static readonly BindableProperty PersoonProperty =
            BindableProperty.Create(nameof(Persoon), typeof(EntityBase), typeof(ProfilePictureWidget), default(EntityBase), BindingMode.TwoWay, propertyChanged: OnPersoonChanged);

        public Models.Entities.EntityBase Persoon
        {
            get => (EntityBase)GetValue(PersoonProperty);
            set => SetValue(PersoonProperty, value);
        }

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ProfilePictureWidget), Color.Blue, BindingMode.TwoWay);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (Label != null)
            {
                var hw = Math.Min(width, height);
                var d = hw * 0.85;
                var r = d / 2;
                // The font size is 2·sqrt(r²/(1.8²+1)), where r is half of 85% of the smaller
                // side; for example, 100×80 gives r = 34 and a font size of about 33.
                Label.FontSize = Math.Sqrt(Math.Pow(r, 2) / (Math.Pow(1.8, 2) + 1)) * 2;
                // The group icon copies the label's size, so both fallbacks share one font size.
                GroepIcon.FontSize = Label.FontSize;
            }
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// A single static converter instance serves every widget.
        /// </summary>
        static readonly BoolNegationConverter BoolNegationConverter = new BoolNegationConverter();
        private static void OnPersoonChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ProfilePictureWidget w)
            {
                w.Label.BindingContext = newValue;
                w.ProfilePicture.BindingContext = newValue;
                // A null value hides the picture and returns early, leaving the group icon, the
                // label's visibility and any earlier bindings unchanged.
                w.ProfilePicture.IsVisible = newValue != null;
                if (newValue == null)
                    return;
                // Persoon is tested before IContact, so a value that matches both takes the
                // binding path.
                switch (newValue)
                {
                    case Persoon persoon:
                        // Bindings are created only when switching to a Persoon from a
                        // non-Persoon; later Persoon values reuse them, because they follow the
                        // BindingContext set above.
                        if (!(oldValue is Persoon))
                        {//initialize
                            w.GroepIcon.IsVisible = false;
                            // Label visibility follows HasFoto through the negation converter.
                            w.Label.SetBinding(Label.IsVisibleProperty, nameof(persoon.HasFoto), converter: BoolNegationConverter);
                            w.Label.SetBinding(Label.TextProperty, nameof(persoon.Afkorting));
                            w.ProfilePicture.BindingContext = persoon;
                            w.ProfilePicture.SetBinding(ProfilePicture.ImageProperty, nameof(persoon.Foto));
                        }
                        break;
                    case IContact groep:
                        w.GroepIcon.IsVisible = groep.ToContact().Type == ContactType.Groep;
                        w.Label.IsVisible = !w.GroepIcon.IsVisible;
                        // A null or empty ToString() gives empty text instead of Afkorting.
                        w.Label.Text = string.IsNullOrEmpty(groep.ToString()) ? string.Empty : groep.Afkorting;
                        w.ProfilePicture.Image = null;
                        break;
                    default:
                        // Any other EntityBase type makes the property change throw.
                        throw new NotSupportedException();
                }
            }
        }
    }
}
