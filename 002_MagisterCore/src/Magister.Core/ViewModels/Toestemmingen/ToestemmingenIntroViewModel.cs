/*
 * Backs the introduction page that asks for consent. It picks a formal or informal title from the
 * active account and shows a text passed by the caller. The user then either returns to the
 * previous page or moves on to the Toestemmingen page.
 */
using System;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Toestemmingen
{
    public class ToestemmingenIntroViewModel : BaseViewModel
    {
        #region Properties

        public string Text
        {
            get => _text;
            internal set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Image => "toestemmingen_intro";

        #endregion

        #region Commands

        public Command NotNowCommand
        {
            get
            {
                // Each read builds a new Command, which only returns to the previous page.
                return new Command(async () =>
                {
                    await NavigationService.NavigateBackAsync();
                });
            }
        }

        public Command ProceedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Goes back first and then opens the Toestemmingen page modally, with no
                    // parameter.
                    await NavigationService.NavigateBackAsync();
                    await NavigationService.NavigateToPageModalAsync(Pages.Toestemmingen, null);
                });
            }
        }

        #endregion

        #region Fields

        private string _text =
            "In het kader van de privacy-wetgeving heeft school uw toestemming nodig voor het gebruik van gegevens van uw kinderen.";

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);
            // False when there is no active account, which gives the informal title.
            var ouderAccount = UserAccountsProvider.GetActiveUserAccount()?.IsOuderAccount ?? false;
            PageTitle = ouderAccount ? "Uw toestemming" : "Jouw toestemming";
            // Overwrites the default text in _text with the parameter's string form.
            Text = parameter.ToString();
        }

        #endregion
    }
}
