/*
 * An IModalViewModel binding context can intercept back presses: returning true consumes the
 * press, otherwise the default back handling runs.
 */
using DravaRel.ViewModels;
using Xamarin.Forms;

namespace DravaRel.Views.Pages
{
	public class ModalContentPage : ContentPage
	{
		protected override bool OnBackButtonPressed()
		{
			if (BindingContext is IModalViewModel viewModel)
			{
				if (viewModel.OnBackButtonPressed())
				{
					return true;
				}
			}

			return base.OnBackButtonPressed();
		}
	}
}
