/*
 * Shows one StudiewijzerOnderdeel, identified by a studiewijzer id and an onderdeel id passed in
 * together as a tuple. Data is first read from the Internal source. It is reloaded from the Online
 * source only when the base class's ShouldRefresh check judges the stored detail out of date.
 * OnShow repeats that refresh once after WasModified has been set. Each time SelectedObject
 * changes, the attachments that point to the Opdrachtcentrum module get their status date filled
 * in from the opdrachten provider.
 */
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public class StudiewijzerOnderdeelViewModel : ViewModelDetail<StudiewijzerOnderdeel>, IInitializable
    {
        protected override string OriginId => nameof(StudiewijzerOnderdeelViewModel);

        private readonly IStudiewijzersProvider studiewijzersProvider;
        private readonly IOpdrachtenProvider opdrachtenProvider;

        private int studiewijzerIdField;
        public int studiewijzerId
        {
            get
            {
                return studiewijzerIdField;
            }

            private set
            {
                if (studiewijzerIdField != value)
                {
                    studiewijzerIdField = value;
                    RaisePropertyChanged(nameof(studiewijzerId));
                }
            }
        }

        private int studiewijzerOnderdeelIdField;
        public int studiewijzerOnderdeelId
        {
            get
            {
                return studiewijzerOnderdeelIdField;
            }

            private set
            {
                if (studiewijzerOnderdeelIdField != value)
                {
                    studiewijzerOnderdeelIdField = value;
                    RaisePropertyChanged(nameof(studiewijzerOnderdeelId));
                }
            }
        }

        private const int REFRESH_TIMEOUT = 5;
        public StudiewijzerOnderdeelViewModel(IStudiewijzersProvider studiewijzersProvider, IOpdrachtenProvider opdrachtenProvider)
        {
            refreshTimeout = REFRESH_TIMEOUT;

            PageTitle = Core.Resource.ViewResourceStrings.DETAILS;
            this.studiewijzersProvider = studiewijzersProvider;
            this.opdrachtenProvider = opdrachtenProvider;
        }

        /// <summary>
        /// The parameter must be a boxed (int, int) tuple with the studiewijzer id first and the
        /// onderdeel id second, as built by NavigateToOnderdeelCommand in
        /// StudiewijzerOnderdelenViewModel; any other type makes the cast throw. Both ids are set
        /// before the refresh because the provider calls read them.
        /// </summary>
        public async Task InitializeAsync(object parameter)
        {
            (int StudiewijzerId, int StudiewijzerOnderdeelId) = ((int, int))parameter;
            studiewijzerId = StudiewijzerId;
            studiewijzerOnderdeelId = StudiewijzerOnderdeelId;

            await RefreshDataAsync();
        }

        /// <summary>
        /// This is async void because it overrides a void method. RefreshDataAsync catches its own
        /// exceptions, so WasModified is cleared after every refresh attempt, also a failed one.
        /// </summary>
        public override async void OnShow()
        {
            base.OnShow();
            if (WasModified)
            {
                // Als het object gewijzigd is, updaten
                await RefreshDataAsync();
                WasModified = false;
            }
        }

        /// <summary>
        /// The Internal read gives the page data at once; the Online fetch follows only when
        /// ShouldRefresh says the detail is stale. Provider errors show their own message, and any
        /// other exception inside the try shows the generic ERR_NOG_ONBEKEND text, so nothing
        /// thrown there reaches the caller.
        /// </summary>
        public override async Task RefreshDataAsync()
        {
            try
            {
                SelectedObject = await studiewijzersProvider.GetStudiewijzerOnderdeelAsync(UserContextService.HuidigKindPersoonId, studiewijzerId, studiewijzerOnderdeelId, Api.Enum.Source.Internal);

                // Data synchroniseren indien nodig
                if (this.ShouldRefresh(SelectedObject.StudiewijzerOnderdeelDetail))
                {
                    await GetDataExternalAsync();
                }
            }
            catch (Api.Providers.Base.ProviderException provEx)
            {
                await dialogService.ShowAlertAsync(provEx.Message);
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync(Strings.ERR_NOG_ONBEKEND);
            }
        }

        /// <summary>
        /// Replaces SelectedObject with the Online version; TryApiCall wraps the call and returns
        /// an ApiErrorResult that HandleApiErrorResult then processes.
        /// </summary>
        public override async Task GetDataExternalAsync()
        {
            ApiErrorResult apiErrorResult = await TryApiCall(async () =>
            {
                SelectedObject = await studiewijzersProvider.GetStudiewijzerOnderdeelAsync(UserContextService.HuidigKindPersoonId, studiewijzerId, studiewijzerOnderdeelId, Api.Enum.Source.Online);
            });
            await HandleApiErrorResult(apiErrorResult);
        }

        public override void SelectedObjectChanged()
        {
            // The status task is discarded, so this method returns before the attachment statuses
            // are filled in; they are written as each lookup finishes.
            base.SelectedObjectChanged();

            // Status-datum ophalen als het een opdracht betreft
            _ = UpdateOpdrachtBijlagenStatus();
        }

        /// <summary>
        /// Handles the Opdrachtcentrum attachments one after another, looking each up by its
        /// Referentie from the Internal source and copying DisplayStatusDatum into SubOmschrijving;
        /// when no opdracht is found the subtitle becomes null.
        /// </summary>
        private async Task UpdateOpdrachtBijlagenStatus()
        {
            foreach (StudiewijzerOnderdeelBijlage bijlage in SelectedObject.Bronnen.Where(b => b.ModuleSoort == Api.Enum.ModuleSoort.Opdrachtcentrum))
            {
                Api.Model.Opdrachten.Opdracht opdracht = await opdrachtenProvider.GetOpdrachtDetailAsync(UserContextService.HuidigKindPersoonId, bijlage.Referentie, Api.Enum.Source.Internal);
                bijlage.SubOmschrijving = opdracht?.DisplayStatusDatum;
            }
        }
    }
}
