/*
 * Application-wide resource dictionary. It holds named colors looked up by key and a few
 * class-based styles that elements opt into through StyleClass. All values come from the shared
 * Colors palette, so changing a palette entry restyles every user of the key.
 */
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views
{
    public class Styles : ResourceDictionary
    {
        public Styles()
        {
            // These entries are plain keyed values, referenced by name such as through
            // StaticResource. Renaming a key breaks every lookup of the old name.
            Add("NavigationBackgroundColor", Colors.PrimaryDarker);
            Add("ModalContentPageBackgroundColor", Colors.PrimaryDarker);
            Add("ContentViewBackgroundColor", Colors.White);
            Add("DefaultLabelTextColor", Colors.Grey900);
            Add("ContextMenuDeleteBackgroundColor", Colors.DangerDefault);
            Add("ContextMenuTextColor", Colors.White);

            // A BoxView with class HorizontalRule becomes a 1-unit-high grey line.
            Add(new Style(typeof(BoxView))
            {
                Class = "HorizontalRule",
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Grey300 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d }
                }
            });
            // The 1-unit bottom padding leaves a strip of the layout's grey background below its
            // children. Where the children cover the rest, this strip reads as a separator line.
            Add(new Style(typeof(Layout))
            {
                Class = "SeperatorStyle",
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Grey300 },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0, 0, 0, 1) }
                }
            });
            // Group headers get a light grey background and a fixed requested height of 32.
            Add(new Style(typeof(Layout))
            {
                Class = "GroupHeaderStyle",
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Grey50 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 32d }
                }
            });
            // Outline buttons have a transparent fill, with the primary color used for both the
            // text and a 1-unit border.
            Add(new Style(typeof(Button))
            {
                Class = "OutlineButton",
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Colors.PrimaryDefault },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent },
                    new Setter { Property = Button.BorderColorProperty, Value = Colors.PrimaryDefault },
                    new Setter { Property = Button.BorderWidthProperty, Value = 1d }
                }
            });
        }
    }
}
