/*
 * Backs the confirmation page shown after consents are saved: it sets a fixed title, takes its
 * message from the navigation parameter and offers one command that goes back to the previous
 * page.
 */
using System;
using Magister.Core.Enums;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Toestemmingen
{
    public class ToestemmingenGeluktViewModel : BaseViewModel
    {
        #region Properties

        public string Text
        {
            get => _text;
            set
            {
                // Raises a change only when the new text differs under ordinal comparison.
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Image => "toestemmingen_gelukt";

        #endregion

        #region Commands

        public Command NotNowCommand
        {
            get
            {
                // A new Command is built on each read of this property.
                return new Command(async () =>
                {
                    await NavigationService.NavigateBackAsync();
                });
            }
        }

        #endregion

        #region Fields

        private string _text = "U kunt uw keuze terugvinden en aanpassen bij de gegevens van uw kind.";

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            PageTitle = "Het is gelukt!";
            // Replaces the default held in _text: a string parameter becomes the text, while any
            // other value or null leaves Text null.
            Text = parameter as string;

            base.Initialize(parameter);
        }

        #endregion
    }
}
