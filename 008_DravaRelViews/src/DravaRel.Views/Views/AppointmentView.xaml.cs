/*
 * Expands a tapped label to wrapped text of up to 100 lines, or collapses it back to one truncated
 * line.
 */
using DravaRel.ViewModels.Extensions;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentView : ContentView
    {
        public AppointmentView()
        {
            InitializeComponent();
        }

        void OnLabelTapped(object sender, EventArgs e)
        {
            // Handles only taps from a Label, since the cast throws for any other sender.
            var label = (Label)sender;
            // Each tap flips the line break mode and the line limit separately.
            label.LineBreakMode = label.LineBreakMode == LineBreakMode.TailTruncation ? LineBreakMode.WordWrap : LineBreakMode.TailTruncation;
            label.MaxLines = label.MaxLines == 1 ? 100 : 1;
        }
    }
}
