/*
 * Builds the page from XAML, then binds its header commands, photo header, the visibility of
 * kansen and the cijfer entry to properties named after ToetsResultaatInvoerenViewModel, which
 * resolve against whatever binding context the page receives.
 */
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels;
using DravaRel.Views.Controls;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable ArgumentsStyleLiteral

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToetsResultaatInvoerenPage : ContentPage
	{
	    public ToetsResultaatInvoerenPage ()
		{
			InitializeComponent ();
			// This must follow InitializeComponent, which creates the named elements; before it
			// they are null.
			SetBindings ();
			
			
			
			
			
			
			
			
		}

	    private void SetBindings ()
	    {
	        header.SetBinding (ModalPageHeader.CancelCommandProperty, nameof (ToetsResultaatInvoerenViewModel.CancelClickCommand));
	        header.SetBinding (ModalPageHeader.OptionsCommandProperty, nameof (ToetsResultaatInvoerenViewModel.OptionsClickCommand));
	        // Gives the photo header the nested Deelnemer as its own binding context, so its inner
	        // bindings resolve against that object.
	        LeerlingPhotoHeader.SetBinding (BindableObject.BindingContextProperty, "ToetsResultaat.Deelnemer");
	        kansen.SetBinding (VisualElement.IsVisibleProperty, nameof (ToetsResultaatInvoerenViewModel.IsHerkansing));
	        // TwoWay writes typed text back to the context's CijferEntry.
	        CijferEntry.SetBinding (Entry.TextProperty, nameof (ToetsResultaatInvoerenViewModel.CijferEntry), BindingMode.TwoWay);
	    }
	}
}
