/*
 * Shows the grade columns related to one column, which Initialize receives as an (id, description)
 * tuple. Initialize only stores these values, empties the list and sets WasModified.
 * InitializeAsync then loads once per Initialize: stored data first, then the server when
 * ShouldRefresh allows. Each result replaces the collection.
 */
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Base;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.Core.ViewModels
{
    public class CijferGerelateerdeKolommenViewModel : ViewModelCollection<CijferGerelateerdeKolom>, IInitializable
    {

        const int REFRESH_TIMEOUT = 5;
        CijferProvider cijferProvider;
        int kolomId;
        ICommand itemClickCommand;
        string kolomOmschrijving;

        protected override string OriginId => typeof(CijferGerelateerdeKolommenViewModel).Name;

        public ICommand ItemClickCommand
        {
            get
            {
                // Tapping an item only clears SelectedObject; nothing else happens.
                return itemClickCommand ?? (itemClickCommand = new Command<CijferGerelateerdeKolom>(
                    execute: (parameter) =>
                    {
                        SelectedObject = null;
                    }));
            }
        }

        public string KolomOmschrijving
        {
            get { return kolomOmschrijving; }
            set
            {
                // Ordinal comparison; the change notification is raised only when the text really
                // changes.
                if (String.Equals(kolomOmschrijving, value, StringComparison.Ordinal))
                    return;

                kolomOmschrijving = value;
                RaisePropertyChanged(nameof(KolomOmschrijving));
            }
        }

        public CijferGerelateerdeKolommenViewModel(CijferProvider cijferProvider)
        {
            // The composed text is passed as the parameter name of the exception.
            if (cijferProvider == null)
                throw new ArgumentNullException(nameof(cijferProvider) + " mag niet null zijn.");

            PageTitle = "Berekening";
            this.cijferProvider = cijferProvider;
            refreshTimeout = REFRESH_TIMEOUT;
        }

        private void FillCollection(System.Collections.Generic.List<CijferGerelateerdeKolom> gerelateerdeKolommen)
        {
            Collection.ReplaceRange(gerelateerdeKolommen);
        }

        /// <summary>
        /// Stored data is shown first and the server is asked only when ShouldRefresh returns true.
        /// A ProviderException shows its message; any other exception shows the default alert.
        /// </summary>
        public override async System.Threading.Tasks.Task RefreshDataAsync()
        {
            try
            {
                // cache first
                FillCollection(await cijferProvider.GetCijfersGerelateerdeKolommenAsync(UserContextService.HuidigKindPersoonId, kolomId, Source.Internal));

                if (ShouldRefresh())
                {
                    await GetDataExternalAsync();
                }

            }
            catch (ProviderException e)
            {
                await dialogService.ShowAlertAsync(e.Message);
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync();
            }

        }

        public override async System.Threading.Tasks.Task GetDataExternalAsync()
        {
            ApiErrorResult errorResult = await TryApiCall(async () =>
            {
                FillCollection(await cijferProvider.GetCijfersGerelateerdeKolommenAsync(UserContextService.HuidigKindPersoonId, kolomId, Source.External));
            });

            await HandleApiErrorResult(errorResult);
        }

        public async System.Threading.Tasks.Task InitializeAsync(object parameter)
        {
            // WasModified is set by Initialize, so data loads once after each Initialize; later
            // calls without a new Initialize do nothing.
            if (WasModified)
            {
                await RefreshDataAsync();
                WasModified = false;
            }
        }

        public void Initialize(object parameter)
        {
            (int kolomId, string kolomOmschrijving) = ((int kolomId, string kolomOmschrijving))parameter;

            // Marks that a reload is needed; InitializeAsync reads this flag and clears it.
            WasModified = true;

            // Cleared at once so the previous column's rows are not shown while new data loads.
            Collection.Clear();

            this.kolomId = kolomId;
            KolomOmschrijving = kolomOmschrijving;
        }
    }
}
