/*
 * A Xamarin.Forms content page whose only code-behind is a parameterless constructor that builds
 * the page's content through InitializeComponent.
 */
using DravaRel.ViewModels.Extensions;
using DravaRel.Models.Entities.Personen;
using DravaRel.ViewModels;
using DravaRel.Views.Controls;
using DravaRel.Views.Localization;
using DravaRel.Views.Templates;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class PersoonDetailsDashboardPage : ContentPage
    {
        public PersoonDetailsDashboardPage ()
        {
            // Any setup added to this constructor belongs after this call, because the page's
            // declared content only exists once it has run.
            InitializeComponent ();
        }
    }
}
