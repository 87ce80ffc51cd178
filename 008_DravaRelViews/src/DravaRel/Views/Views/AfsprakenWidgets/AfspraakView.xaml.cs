/*
 * Code-behind for a Grid whose layout lives in its paired XAML file.
 */
using DravaRel.Utils.Extensions;
using DravaRel.ViewModels.ViewModels.Afspraken;
using DravaRel.Views.Controls;
using Prism.Commands;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.AfsprakenWidgets
{
    public partial class AfspraakView : Grid
    {
        public AfspraakView()
        {
            // Builds the children declared in the XAML; fields for named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
