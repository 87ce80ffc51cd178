/*
 * Shows a page title as a bold, white, centered and tail-truncated label of medium size, with
 * optional 48-unit padding on either side.
 */
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class PageTitleView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(PageTitleView), null);

        /// <summary>
        /// Both spacing flags call UpdateSpacing on change, so the padding follows the current pair
        /// of values.
        /// </summary>
        public static readonly BindableProperty NeedsLeftIconSpacingProperty =
            BindableProperty.Create(nameof(NeedsLeftIconSpacing), typeof(bool), typeof(PageTitleView), false,
                propertyChanged: (b, o, n) => ((PageTitleView)b).UpdateSpacing());

        public static readonly BindableProperty NeedsRightIconSpacingProperty =
            BindableProperty.Create(nameof(NeedsRightIconSpacing), typeof(bool), typeof(PageTitleView), false,
                propertyChanged: (b, o, n) => ((PageTitleView)b).UpdateSpacing());

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool NeedsLeftIconSpacing
        {
            get => (bool)GetValue(NeedsLeftIconSpacingProperty);
            set => SetValue(NeedsLeftIconSpacingProperty, value);
        }

        public bool NeedsRightIconSpacing
        {
            get => (bool)GetValue(NeedsRightIconSpacingProperty);
            set => SetValue(NeedsRightIconSpacingProperty, value);
        }

        public PageTitleView()
        {
            var label = new Label
            {
                AutomationId = "PageTitle",
                TextColor = Colors.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Uses the platform's Medium named size for labels, so the exact size differs per
            // platform.
            label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
            // Bound with this view as source, so Title feeds the label regardless of
            // BindingContext.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            Content = label;
        }

        /// <summary>
        /// Example: left true and right false give Thickness(48, 0, 0, 0). The centered label then
        /// sits in the remaining width, so its center moves 24 units to the right. With both flags
        /// true each side gets 48 and the center stays in place.
        /// </summary>
        private void UpdateSpacing() =>
            Padding = new Thickness(NeedsLeftIconSpacing ? 48 : 0, 0, NeedsRightIconSpacing ? 48 : 0, 0);
    }
}
