/*
 * Shows a page whose view model comes from a locator. A tap on the recipients label toggles
 * between a truncated single line and fully wrapped names. Popped passes clean-up to the view
 * model.
 */
using Magister.Core;
using Magister.UI.Views.Base;
using DravaRel.ViewModels;
using Magister.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    public partial class MededelingPage : ContentPageViewBase<MededelingViewModel>, ICleanUpPage
    {
        public MededelingPage()
        {
            // Assigned before InitializeComponent, so the view model is already set when the XAML
            // elements are built.
            ViewModel = ViewModelLocator.MededelingViewModel;

            InitializeComponent();

            //https://github.com/xamarin/Xamarin.Forms/issues/3049
            //Tap group of people to see the full names in Ontvangers
            lblOntvangers.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(
                    (o) => {
                        if (lblOntvangers.LineBreakMode == LineBreakMode.TailTruncation)
                        {
                            // Passing through NoWrap makes two mode changes instead of one before
                            // the final mode is set.
                            lblOntvangers.LineBreakMode = LineBreakMode.NoWrap;
                            lblOntvangers.LineBreakMode = LineBreakMode.WordWrap;
                        }
                        else
                        {
                            // Any mode other than TailTruncation lands here, so the next tap
                            // truncates again.
                            lblOntvangers.LineBreakMode = LineBreakMode.NoWrap;
                            lblOntvangers.LineBreakMode = LineBreakMode.TailTruncation;
                        }
                    }
                )
            });


        }

        public void Popped()
        {
            // With no view model set, Popped does nothing.
            if (ViewModel != null)
                ViewModel.CleanUp();
        }

    }
}
