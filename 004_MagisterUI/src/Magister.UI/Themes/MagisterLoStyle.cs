/*
 * Defines a Xamarin.Forms resource dictionary whose entries are declared in the XAML file named by
 * its attribute, so each new instance holds those resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Magister.UI.XamarinForms.Controls;
using Magister.UI.XamarinForms.CopyaPasties;
using Magister.UI.XamarinForms.CopyaPasties.Controls;
using Magister.UI.XamarinForms.Converters;
using Magister.UI.XamarinForms.Views;
using Magister.UI.XamarinForms.Views.MainDetail.Home;
using DravaRel.Views;

namespace Magister.UI.Themes {
    [XamlFilePath("Themes/MagisterLoStyle.xaml")]
    public partial class MagisterLoStyle : ResourceDictionary {
        #region Constructors

        public MagisterLoStyle() {
            // Loads the XAML markup into this dictionary; without this call the instance stays
            // empty.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
