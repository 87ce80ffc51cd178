/*
 * Styles the native search view for CustomSearchBar on Android. It tints the magnifier icon and
 * paints the text field background with Colors.White, and it finds both inner views by looking up
 * Android framework resource ids by name.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using DravaRel.Android.Shared.Renderers;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomSearchBar), typeof(CustomSearchBarRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            var searchView = (global::Android.Views.View)Control;

            // A fully qualified "android:id/..." name needs no type or package argument, hence the
            // two nulls. GetIdentifier returns 0 when the name is not found.
            var magId = searchView.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
            var magImage = searchView.FindViewById(magId) as global::Android.Widget.ImageView;
            // The colour filter tints the icon's drawable rather than replacing it.
            magImage.SetColorFilter(Colors.White.ToAndroid());

            var textId = searchView.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
            // The as-cast gives null if the view found is not an EditText.
            var textView = searchView.FindViewById(textId) as global::Android.Widget.EditText;
            textView.SetBackgroundColor(Colors.White.ToAndroid());
        }
    }
}
