/*
 * Entry behavior that cuts the text back to MaxLength whenever it changes. The default of
 * int.MaxValue means there is no limit in practice.
 */
using Xamarin.Forms;

namespace Magister.UI.Behaviors
{
    public class MaxLengthValidator : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MaxLengthValidator), int.MaxValue);

        public int MaxLength
        {
            get => (int) GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text raises TextChanged again, but the trimmed text fits, so it stops there.
            // For MaxLength 5, typing "abcdef" leaves "abcde". A zero or negative limit is
            // ignored.
            if (MaxLength > 0 && e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
                ((Entry) sender).Text = e.NewTextValue.Substring(0, MaxLength);
        }
    }
}
