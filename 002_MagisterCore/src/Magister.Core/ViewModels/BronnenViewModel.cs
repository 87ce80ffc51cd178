/*
 * Lists the sources for the current child: the top-level folders when no folder is selected,
 * otherwise the contents of the selected folder. Initialize takes a (folder, title) tuple and
 * stores the folder in SelectedObject. OnShow then loads stored data first and fetches from the
 * server when ShouldRefresh allows. Each result replaces the collection and refreshes the local
 * file sizes. Tapping a folder opens another instance of this page for that folder. Files and
 * links use the static open and file-check methods of BijlagenViewModel, with this class's
 * handlers updating items in Collection by Url.
 */
using Magister.Api.EventArgs;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Base;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using DravaRel.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;
using System.Threading;
using Magister.Api.Enum;

namespace Magister.Core.ViewModels
{
    public class BronnenViewModel : ViewModelCollection<Bron>, IInitializable
    {
        /// <summary>
        /// Assigned to the base class's refreshTimeout in the constructor.
        /// </summary>
        const int REFRESH_TIMEOUT = 5;

        private IBronnenProvider bronnenProvider;

        private IBijlagenProvider bijlagenProvider;

        protected override string OriginId => typeof(BronnenViewModel).Name;

        private ICommand navigateToCommand;
        public ICommand NavigateToCommand
        {
            get
            {
                // The command is created on first read and then reused from the field.
                return navigateToCommand ?? (navigateToCommand = new Command<Bron>(
                    execute: async (Bron parameter) =>
                    {
                        var bron = parameter;
                        bronnenProvider.GetBronFromCache(bron.Id);
                        // A folder opens a new page for itself; the (bron, name) tuple matches the
                        // cast in Initialize.
                        if (bron.BronSoort == BronSoort.Map)
                            await navigationService.NavigateToPageAsync(Pages.Bronnen, (bron, bron.Naam), true);
                        else
                        {
                            // A second tap while the indicator or a download is active cancels the
                            // download instead of opening the source again.
                            if (bron.DownloadInProgress || bron.ShowIndicatorBeforeDownloadStart)
                            {
                                bron.ShowIndicatorBeforeDownloadStart = false;
                                CancelDownload(bron);
                            }
                            else
                            {
                                // The waiting indicator is shown only for a file that is not on
                                // the device, either never downloaded or deleted.
                                bron.ShowIndicatorBeforeDownloadStart =
                                    bron.BronSoort == BronSoort.Bestand &&
                                    (bron.DownloadState == DownloadState.NotDownloaded ||
                                     bron.DownloadState == DownloadState.DownloadDeleted);

                                await TryOpenBijlageAsync(bron);
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// Gets the command that is executed when the user taps the delete button for the bijlage.
        /// </summary>
        public ICommand OnBijlageDeleteCommand =>
            Commands.GetLogCommand(async (BaseBijlageExtension bijlage) =>
            {
                // Only file sources can be deleted; taps on folders or links do nothing.
                if (bijlage.BronSoort == BronSoort.Bestand)
                    await TryDeleteBijlageFromDeviceASync(bijlage);
            });

        public BronnenViewModel(IBronnenProvider bronnenProvider, IBijlagenProvider bijlagenProvider)
        {
            this.bronnenProvider = bronnenProvider ?? throw new ArgumentNullException(nameof(bronnenProvider));
            this.bijlagenProvider = bijlagenProvider ?? throw new ArgumentNullException(nameof(bronnenProvider));

            CheckIfFilesExistOrBronSoortIsUrl();

            refreshTimeout = REFRESH_TIMEOUT;
        }

        /// <summary>
        /// Does no work and completes at once.
        /// </summary>
        public async System.Threading.Tasks.Task InitializeAsync(object parameter)
        {
            await System.Threading.Tasks.Task.FromResult(0);
        }

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);

            // destructureren van de parameter
            (Bron map, string titel) = ((Bron map, string titel)) parameter;

            // De titel van de pagina die weergegeven wordt tijdens het navigeren.
            PageTitle = string.IsNullOrEmpty(titel) ? "Bronnen" : titel;

            LogTitle = "Bronnen";

            // A null folder means the top level; both data methods choose their provider call
            // based on this value.
            SelectedObject = map;
        }

        /// <summary>
        /// OnShow is async void because it overrides a void method; RefreshDataAsync catches its
        /// own exceptions.
        /// </summary>
        public override async void OnShow()
        {
            base.OnShow();
            await RefreshDataAsync();
        }

        /// <summary>
        /// Stored data is shown first, and the server is asked only when ShouldRefresh returns
        /// true. A ProviderException shows its message; any other exception shows the default
        /// alert.
        /// </summary>
        public override async System.Threading.Tasks.Task RefreshDataAsync()
        {
            try
            {
                await GetDataInternalAsync();
                if (ShouldRefresh())
                {
                    await GetDataExternalAsync();
                }
                else
                {
                    NoData = Collection.Count == 0;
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

        public async System.Threading.Tasks.Task GetDataInternalAsync()
        {
            // Source.Internal reads the locally stored copy rather than calling the server.
            var bronnen = SelectedObject == null
                ? await bronnenProvider.GetBronMappenAsync(UserContextService.HuidigKindPersoonId, Source.Internal)
                : await bronnenProvider.GetBronnenFromMapAsync(UserContextService.HuidigKindPersoonId, SelectedObject, Source.Internal);
            await HandleResult(bronnen);

            NoData = Collection.Count == 0;
        }

        public override async System.Threading.Tasks.Task GetDataExternalAsync()
        {
            ApiErrorResult errorResult = await TryApiCall(async () =>
            {
                var bronnen = SelectedObject == null
                    ? await bronnenProvider.GetBronMappenAsync(UserContextService.HuidigKindPersoonId, Source.External)
                    : await bronnenProvider.GetBronnenFromMapAsync(UserContextService.HuidigKindPersoonId, SelectedObject, Source.External);

                // NoData is set from the server result before HandleResult fills the list.
                NoData = bronnen.Count == 0;
                await HandleResult(bronnen); // We geven dit resultaat weer aan de gebruiker
            });

            //Faal die ApiCall?
            await HandleApiErrorResult(errorResult);
        }

        /// <summary>
        /// The collection is replaced, then sorted by source kind in BronSoort enum order, then by
        /// FolderSortOrder, then by name. Local file sizes are read again, and
        /// LastSynchronizedDisplay is raised so the shown sync time updates.
        /// </summary>
        private async System.Threading.Tasks.Task HandleResult(System.Collections.Generic.List<Bron> result)
        {
            Collection.Clear();

            Collection.ReplaceRange(result.OrderBy(b => b.BronSoort).ThenBy(c => c.FolderSortOrder).ThenBy(c => c.Naam));

            // Controleer asynchroon welke bijlages beschikbaar zijn als offline versie.
            await CheckIfFilesExistOrBronSoortIsUrl();

            RaisePropertyChanged(nameof(LastSynchronizedDisplay));
        }

        #region bijlagen

        /// <summary>
        /// Posted to the main thread because these properties drive the bound list; isCompleted
        /// true clears DownloadInProgress.
        /// </summary>
        private void ProcessDownloading(Bron bijlage, bool isCompleted, long downloadedFileSize)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bijlage.ShowIndicatorBeforeDownloadStart = false;
                bijlage.DownloadInProgress = !isCompleted;
                bijlage.DownloadedFileSize = downloadedFileSize;
            });
        }

        private void CancelDownload(Bron bijlage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bijlage.DownloadInProgress = false;
                // Cancels the token used by the running download, then gives the source a new one
                // so the next download does not start already cancelled.
                bijlage.TokenSource.Cancel();
                bijlage.TokenSource = new CancellationTokenSource();
            });
        }

        private async Task TryOpenBijlageAsync(Bron bron)
        {
            // Collection is passed so that a provider error rechecks the file state of every
            // listed source.
            await Magister.Core.ViewModels.BijlagenViewModel.TryOpenBijlageAsync(navigationService, dialogService, bijlagenProvider, logger,
                                        BijlagenProvider_OnDownloading, BijlagenProvider_OnDownloadCompleted, BijlagenProvider_OnDownloadPaused, Collection, bron);
        }

        private void BijlagenProvider_OnDownloading(object source, DownloadEventArgs e)
        {
            // Matching is by Url; events for Urls that are not listed are ignored.
            Bron bijlage = Collection.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null) ProcessDownloading(bijlage, false, e.DownloadedFileSize);
        }

        private void BijlagenProvider_OnDownloadCompleted(object source, DownloadEventArgs e)
        {
            Bron bijlage = Collection.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null) ProcessDownloading(bijlage, true, e.DownloadedFileSize);
        }

        private void BijlagenProvider_OnDownloadPaused(object source, DownloadEventArgs e)
        {
            // Unlike the other two handlers, this updates the item on the calling thread and
            // leaves the indicator flag unchanged.
            var bijlage = Collection.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null)
            {
                bijlage.DownloadInProgress = false;
                bijlage.DownloadedFileSize = e.DownloadedFileSize;
            }
        }

        private async Task TryDeleteBijlageFromDeviceASync(BaseBijlageExtension bijlage)
        {
            try
            {
                // After deleting, the sizes of all listed sources are read again so the deleted
                // file shows as not on the device.
                bijlagenProvider.DeleteFile(bijlage.Url, bijlage.Naam);

                await CheckIfFilesExistOrBronSoortIsUrl();
            }
            catch (ProviderException e)
            {
                await dialogService.ShowAlertAsync(e.Message);
            }
        }

        private async Task CheckIfFilesExistOrBronSoortIsUrl()
        {
            await Magister.Core.ViewModels.BijlagenViewModel.CheckIfFilesExistOrBronSoortIsUrl(bijlagenProvider, dialogService, Collection);
        }

        #endregion
    }
}
