/*
 * SearchBar subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class CustomSearchBar : SearchBar
    {
    }
}
