using System;
using Pelmefen.UI.ViewModels;
using Xamarin.Forms;

namespace Pelmefen.UI.Views.Ouderavonden
{
    public partial class OuderavondView : ScrollView
    {
        public OuderavondView()
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
