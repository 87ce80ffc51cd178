using DravaRel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class ToetsResultaatInvoerenPage : ContentPage
    {
    }
}
