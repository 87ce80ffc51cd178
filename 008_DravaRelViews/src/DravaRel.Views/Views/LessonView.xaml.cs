/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML.
 */
using DravaRel.Views.Converters;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Views
{
    public partial class LessonView : ContentView
    { 
        public LessonView()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
