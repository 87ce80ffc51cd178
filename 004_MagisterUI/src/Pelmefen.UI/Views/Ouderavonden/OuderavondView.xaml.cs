/*
 * Builds a scrolling view from its XAML markup and prints any load error to the console instead of
 * throwing it.
 */
using System;
using Xamarin.Forms;

namespace Magister.UI.Views.Ouderavonden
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
                // The constructor still returns after a failure, so the view may lack some or all
                // of its markup content.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
