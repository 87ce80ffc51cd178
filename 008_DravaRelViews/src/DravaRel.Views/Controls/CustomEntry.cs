/*
 * An Entry with a two-way HasBorder flag that handles focus: a disabled entry drops focus as soon
 * as it gets it, and on Android an entry with non-blank text moves the caret to the end.
 */
using Xamarin.Forms;

using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
            Focused += OnFocused;
        }

        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create("HasBorder", typeof(bool), typeof(CustomEntry), true, BindingMode.TwoWay);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        private void OnFocused(object sender, FocusEventArgs e)
        {
            if (!IsEnabled)
            {
                Unfocus();
            }
            else if (!string.IsNullOrWhiteSpace(Text) && Device.RuntimePlatform == Device.Android)
            {
                // Putting the caret at Text.Length places it after the last character, for example
                // at 3 for "abc"; whitespace-only text never reaches this line.
                CursorPosition = Text.Length;
            }
        }
    }
}
