/*
 * Backs a popup that shows a fixed page title and the herstelcode.png image. GelezenCommand closes
 * the popup. OpenUrlCommand opens the profile path under the authority URL that IAMSettings builds
 * for the active account's SchoolHost.
 */
using Magister.Api.Helper;
using Magister.Core.ViewModels.Base;
using System;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class UpdateViewModel : BaseViewModel
    {
        private string titleField;
        public string Title
        {
            get
            {
                return titleField;
            }

            private set
            {
                if (!string.Equals(titleField, value, StringComparison.Ordinal))
                {
                    titleField = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        private string urlDisplayField;
        public string UrlDisplay
        {
            get
            {
                return urlDisplayField;
            }

            private set
            {
                if (!string.Equals(urlDisplayField, value, StringComparison.Ordinal))
                {
                    urlDisplayField = value;
                    OnPropertyChanged(nameof(UrlDisplay));
                }
            }
        }

        private string afbeeldingField;
        public string Afbeelding
        {
            get
            {
                return afbeeldingField;
            }

            private set
            {
                if (!string.Equals(afbeeldingField, value, StringComparison.Ordinal))
                {
                    afbeeldingField = value;
                    OnPropertyChanged(nameof(Afbeelding));
                }
            }
        }

        /// <summary>
        /// PopPopupAsync is not awaited, so the command returns before the popup has closed.
        /// </summary>
        public Command GelezenCommand => new Command(() => NavigationService.PopPopupAsync());
        /// <summary>
        /// With no accounts provider or no active account, the null-conditionals pass null as the
        /// host to GetAuthorityUrl, and /profile is appended to whatever it returns. A new command
        /// is built on every read.
        /// </summary>
        public Command OpenUrlCommand => new Command(() => Device.OpenUri(new Uri($"{IAMSettings.GetAuthorityUrl(UserAccountsProvider?.GetActiveUserAccount()?.SchoolHost)}/profile")));

        public UpdateViewModel()
        {
            PageTitle = "Herstelcodes voor twee - factor authenticatie";
            Afbeelding = "herstelcode.png";
        }

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);
        }
    }
}
