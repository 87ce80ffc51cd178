/*
 * Shows the detail of one grade. Initialize takes the grade from the cache by its id, and
 * InitializeAsync stores the grade and column ids and then calls RefreshDataAsync.
 * RefreshDataAsync fetches the detail from the provider only when ShouldRefresh judges the grade's
 * extra info stale, and shows an alert on failure.
 */
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Base;
using Magister.Core.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Magister.Core.Interfaces;
using Magister.Core.Resource;

namespace Magister.Core.ViewModels
{
    public class CijferViewModel : ViewModelDetail<Cijfer>, IInitializable
    {
        private CijferProvider cijferProvider;

        int id;
        int cijferkolomId;

        protected override string OriginId => typeof(CijferViewModel).Name;

        public CijferViewModel(CijferProvider cijferProvider)
        {
            PageTitle = ViewResourceStrings.DETAILS;
            this.cijferProvider = cijferProvider;
        }

        public override async Task RefreshDataAsync()
        {
            try
            {
                // Reads SelectedObject, so Initialize must have set it before this runs.
                if (ShouldRefresh(SelectedObject.CijferExtraInfo))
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

        public override async Task GetDataExternalAsync()
        {
            var res = await TryApiCall(async () =>
                {
                    // Replaces the cached grade with the fetched detail and raises the change
                    // explicitly for the view.
                    SelectedObject = await cijferProvider.GetCijferDetailAsync(id);
                    RaisePropertyChanged(nameof(SelectedObject));
                });

            await HandleApiErrorResult(res);
        }

        public async Task InitializeAsync(object parameter)
        {
            (int cijferId, int cijferKolomId) tup = ((int, int))parameter;
            id = tup.cijferId;
            cijferkolomId = tup.cijferKolomId;

            await RefreshDataAsync();
        }

        public void Initialize(object parameter)
        {
            (int cijferId, int cijferKolomId) tup = ((int, int))parameter;
            int cijferId = tup.cijferId;

            SelectedObject = cijferProvider.GetCijferFromCache(cijferId);

        }
    }
}
