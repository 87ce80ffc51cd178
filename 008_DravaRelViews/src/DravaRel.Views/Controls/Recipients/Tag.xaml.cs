/*
 * A Frame that shows one string in its XAML-declared textLabel. The string is exposed as a two-way
 * bindable Text property, and its change callback copies each new value into that label.
 */
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public partial class Tag : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(Tag), string.Empty, BindingMode.TwoWay, propertyChanged: TextPropertyChanged);

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tag = (Tag) bindable;
            // InitializeComponent must already have created textLabel. The callback does not run
            // for the empty default, so the label keeps its XAML content until Text is first set.
            var newText = (string) newValue;

            tag.textLabel.Text = newText;
        }

        public Tag()
        {
            InitializeComponent();
        }
    }
}
