/*
 * Shows the attachments of one folder level and reacts to taps on them. Assignment items open the
 * assignment page, and protected-read items open a new list of their child items. File and link
 * items are opened through the attachments provider, which downloads files and raises progress
 * events. Initialize receives a (list, parent id, title) tuple, keeps the full list for later
 * nesting and fills the bound collection with only that parent's children. The three event
 * handlers are attached to the provider only while a file is being handled; they find the item by
 * Url and update its download flags. TryOpenBijlageAsync and the list version of
 * CheckIfFilesExistOrBronSoortIsUrl are static and are also called by BronnenViewModel, so
 * changing them changes both screens.
 */
using Magister.Api.EventArgs;
using Magister.Api.Interface;
using Magister.Api.Model.Base;
using Magister.Api.Providers.Base;
using DravaRel.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Windows.Input;
using Magister.Api.Enum;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;
using ReactiveUI;
using Unity;
using System.Threading;
using DravaRel.Utils.Logging;

namespace Magister.Core.ViewModels
{
    /// <summary>
    ///     ViewModel voor <see cref="Views.BijlagenPage"/>.
    /// </summary>
    public class BijlagenViewModel : BaseViewModel, IInitializable
    {
        /// <summary>
        /// Used to download or open sources, delete downloaded files and read the size of local
        /// copies.
        /// </summary>
        private readonly IBijlagenProvider bijlagenProvider;

        ICommand onBijlageClickCommand;

        /// <summary>
        /// Bewaart de bijlagen in anticipatie op het navigeren naar een geneste map.
        /// </summary>
        List<BaseBijlageExtension> bijlagen;

        /// <summary>
        ///     Maakt een <see cref="BijlagenViewModel"/>;
        /// </summary>
        /// <param name="bijlagenProvider">De provider voor bijlagen.</param>
        public BijlagenViewModel(IBijlagenProvider bijlagenProvider)
        {
            // The collection is created here so Initialize can call Clear and AddRange on it
            // without a null check.
            this.bijlagenProvider = bijlagenProvider ?? throw new ArgumentNullException();
            Bijlagen = new ObservableCollection.MagisterObservableCollection<BaseBijlageExtension>();
        }

        /// <summary>
        /// De bijlagen van dit huiswerk.
        /// </summary>
        ObservableCollection.MagisterObservableCollection<BaseBijlageExtension> observableBijlagen;
        /// <summary>
        /// Holds only the items of the current folder level; the setter skips the change
        /// notification when the same instance is assigned again.
        /// </summary>
        public ObservableCollection.MagisterObservableCollection<BaseBijlageExtension> Bijlagen
        {
            get => observableBijlagen;

            set
            {
                if (Equals(Bijlagen, value)) return;
                observableBijlagen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the command that is executed when the user taps the delete button for the bijlage.
        /// </summary>
        public ICommand OnBijlageDeleteCommand =>
            Commands.GetLogCommand((BaseBijlageExtension bijlage) => TryDeleteBijlageFromDeviceASync(bijlage));

        /// <summary>
        /// De actie die wordt uitgevoerd bij het tikken op een bijlage.
        /// </summary>
        public ICommand OnBijlageClickCommand
        {
            get
            {
                // A new command is built on every read of this property; the tapped item arrives
                // as the command parameter.
                return Commands.GetLogCommand((BaseBijlageExtension bijlage) => OpenBijlage(bijlage));
            }
        }

        /// <summary>Navigates to the right page based on the item's type, or starts or cancels the download</summary>
        public async Task OpenBijlage(BaseBijlageExtension bijlage)
        {
            // A null parameter does nothing.
            if (bijlage != null)
            {
                if (bijlage.ModuleSoort == ModuleSoort.Opdracht)
                {
                    await NavigationService.NavigateToPageAsync(Pages.Opdracht, bijlage.Referentie, false);
                }
                else if (bijlage.ModuleSoort == ModuleSoort.ProtectedRead)
                {
                    // Children are taken from the full list kept by Initialize, not from Bijlagen,
                    // which holds only the current level. Example: tapping a folder with Id 7
                    // collects every item with ParentId 7.
                    List<BaseBijlageExtension> geneste_bijlagen =
                        bijlagen.Where(b => b.ParentId == bijlage.Id).ToList();

                    // The tuple layout must match the cast in Initialize, which filters on this
                    // same parent id, so every collected child is shown on the new page.
                    await NavigationService.NavigateToPageAsync(Pages.Bijlagen,
                        (geneste_bijlagen, parentId: bijlage.Id, titel: bijlage.Naam), true);
                }
                else if (bijlage.DownloadInProgress || bijlage.ShowIndicatorBeforeDownloadStart)
                {
                    // A second tap while the indicator or a download is active cancels the
                    // download instead of opening the item again.
                    bijlage.ShowIndicatorBeforeDownloadStart = false;
                    CancelDownload(bijlage);
                }
                else
                {
                    // The waiting indicator is shown only for a file that is not on the device,
                    // either never downloaded or deleted; links and files already stored open
                    // without it.
                    bijlage.ShowIndicatorBeforeDownloadStart =
                        bijlage.BronSoort == BronSoort.Bestand &&
                        (bijlage.DownloadState == DownloadState.NotDownloaded ||
                         bijlage.DownloadState == DownloadState.DownloadDeleted);

                    await TryOpenBijlageAsync(bijlage);
                }
            }
        }

        /// <summary>
        /// The update is posted to the main thread because these properties drive the bound list;
        /// isCompleted true clears DownloadInProgress and false sets it.
        /// </summary>
        private void ProcessDownloading(BaseBijlageExtension bijlage, bool isCompleted, long downloadedFileSize)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bijlage.ShowIndicatorBeforeDownloadStart = false;
                bijlage.DownloadInProgress = !isCompleted;
                bijlage.DownloadedFileSize = downloadedFileSize;
            });
        }

        private void CancelDownload(BaseBijlageExtension bijlage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bijlage.DownloadInProgress = false;
                // Cancels the token that HandleBron received, then gives the item a new source so
                // a later download does not start with an already cancelled token.
                bijlage.TokenSource.Cancel();
                bijlage.TokenSource = new CancellationTokenSource();
            });
        }

        private async Task TryOpenBijlageAsync(BaseBijlageExtension bijlage)
        {
            // Passes this instance's services and its own handlers, which look items up in
            // Bijlagen.
            await TryOpenBijlageAsync(NavigationService, DialogService, bijlagenProvider, Logger,
                BijlagenProvider_OnDownloading, BijlagenProvider_OnDownloadCompleted, BijlagenProvider_OnDownloadPaused, Bijlagen, bijlage);
        }

        /// <summary>Tries opening the specified bijlage</summary>
        public static async Task TryOpenBijlageAsync(INavigationService navigationService, IDialogService dialogService, IBijlagenProvider bijlagenProvider, ILogger logger,
            DownloadingFileHandler onDownloading, DownloadingFileHandler onCompleted, DownloadingFileHandler onPaused, IEnumerable<BaseBijlageExtension> bijlagen, BaseBijlageExtension bijlage)
        {
            try
            {
                // Also clears the indicator that a caller may have set before calling.
                if (bijlage.ModuleSoort == ModuleSoort.Opdracht)
                {
                    bijlage.ShowIndicatorBeforeDownloadStart = false;
                    await navigationService.NavigateToPageAsync(Pages.Opdracht, bijlage.Referentie, false);
                }
                else if (bijlage.BronSoort == BronSoort.Url || bijlage.Naam.ToLower().Contains(".lnk"))
                {
                    // Links, and any item whose name contains ".lnk" in any letter case, are
                    // handed to the system as a URI instead of being downloaded.
                    logger.TrackEvent("Command OpenUri");
                    Device.OpenUri(new Uri(bijlage.Url));
                }
                else
                {
                    logger.TrackEvent("Command HandleBron");
                    // The handlers are attached just before HandleBron and removed in finally, so
                    // progress events reach this caller only during its own call and repeated taps
                    // do not stack handlers.
                    bijlagenProvider.OnDownloading += onDownloading;
                    bijlagenProvider.OnDownloadCompleted += onCompleted;
                    bijlagenProvider.OnDownloadPaused += onPaused;
                    await bijlagenProvider.HandleBron(bijlage, bijlage.TokenSource.Token);
                }
            }
            catch (ProviderException e)
            {
                // After the alert, the local file state of every listed item is read again so the
                // download flags match what is on the device.
                await dialogService.ShowAlertAsync(e.Message);

                await CheckIfFilesExistOrBronSoortIsUrl(bijlagenProvider, dialogService, bijlagen);
            }
            finally
            {
                // Runs after success, error and cancellation alike.
                bijlagenProvider.OnDownloading -= onDownloading;
                bijlagenProvider.OnDownloadCompleted -= onCompleted;
                bijlagenProvider.OnDownloadPaused -= onPaused;
            }
        }

        private void BijlagenProvider_OnDownloading(object source, DownloadEventArgs e)
        {
            // Matching is by Url: events for Urls not in the list are ignored, and if two items
            // share a Url only the first is updated.
            BaseBijlageExtension bijlage = Bijlagen.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null) ProcessDownloading(bijlage, false, e.DownloadedFileSize);
        }

        private void BijlagenProvider_OnDownloadCompleted(object source, DownloadEventArgs e)
        {
            BaseBijlageExtension bijlage = Bijlagen.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null) ProcessDownloading(bijlage, true, e.DownloadedFileSize);
        }

        private void BijlagenProvider_OnDownloadPaused(object source, DownloadEventArgs e)
        {
            BaseBijlageExtension bijlage = Bijlagen.FirstOrDefault(b => b.Url == e.Url);

            if (bijlage != null)
            {
                // Unlike the other two handlers, this updates the item directly on the calling
                // thread and leaves ShowIndicatorBeforeDownloadStart as it is.
                bijlage.DownloadInProgress = false;
                bijlage.DownloadedFileSize = e.DownloadedFileSize;
            }
        }

        private async Task TryDeleteBijlageFromDeviceASync(BaseBijlageExtension bijlage)
        {
            try
            {
                // After deleting, the sizes of all items are read again so the deleted file's
                // DownloadedFileSize reflects the removal.
                bijlagenProvider.DeleteFile(bijlage.Url, bijlage.Naam);

                await CheckIfFilesExistOrBronSoortIsUrl();
            }
            catch (ProviderException e)
            {
                await DialogService.ShowAlertAsync(e.Message);
            }
        }

        private async Task CheckIfFilesExistOrBronSoortIsUrl()
        {
            await CheckIfFilesExistOrBronSoortIsUrl(bijlagenProvider, DialogService, Bijlagen);
        }

         /// <summary>
         /// For each file item, stores the size of the local copy reported by the provider and
         /// clears DownloadInProgress; link and other items are left alone. A null list does
         /// nothing. A provider error stops the loop, leaving later items unchanged, and shows one
         /// alert.
         /// </summary>
         public static async Task CheckIfFilesExistOrBronSoortIsUrl(IBijlagenProvider bijlagenProvider, IDialogService dialogService, IEnumerable<BaseBijlageExtension> bijlagen)
        {
            try
            {
                if (bijlagen != null)
                {
                    foreach (BaseBijlageExtension bijlage in bijlagen)
                    {
                        if (bijlage.BronSoort == BronSoort.Bestand)
                        {
                            bijlage.DownloadedFileSize = bijlagenProvider
                                .GetFileInfo(bijlage.Url, bijlage.Naam)
                                .Size;

                            bijlage.DownloadInProgress = false;
                        }
                    }
                }
            }
            catch (ProviderException e)
            {
                await dialogService.ShowAlertAsync(e.Message);
            }
        }

        private async Task CheckIfFilesExistOrBronSoortIsUrl(BaseBijlageExtension bijlage)
        {
            try
            {
                // Same check for a single item; non-file items are left alone.
                if (bijlage.BronSoort == BronSoort.Bestand)
                {
                    bijlage.DownloadedFileSize = bijlagenProvider
                        .GetFileInfo(bijlage.Url, bijlage.Naam)
                        .Size;

                    bijlage.DownloadInProgress = false;
                }
            }
            catch (ProviderException e)
            {
                await DialogService.ShowAlertAsync(e.Message);
            }
        }

        /// <summary>
        /// The parameter must be a (List, int, string) tuple; any other value makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);

            // destructureren van de parameter
            var (bijlagen, parentId, titel) = ((List<BaseBijlageExtension> bijlagen, int parentId, string titel)) parameter;

            // A null, empty or whitespace title falls back to "Bijlagen".
            PageTitle = string.IsNullOrWhiteSpace(titel) ? "Bijlagen" : titel;
            LogTitle = "Bijlagen";
            // The full list is kept so OpenBijlage can find the children of a tapped folder.
            this.bijlagen = bijlagen;

            // Cleared first so a reused instance does not show items from an earlier call.
            Bijlagen.Clear();

            // A null list leaves the page empty; otherwise the items of this parent are sorted by
            // VolgNr and then by name.
            if(bijlagen!=null)
                Bijlagen.AddRange(bijlagen.Where(b => b.ParentId == parentId).OrderBy(item => item.VolgNr).ThenBy(item => item.Naam), NotifyCollectionChangedAction.Add);

            // Controleer asynchroon welke bijlages beschikbaar zijn als offline versie.
            CheckIfFilesExistOrBronSoortIsUrl();
        }
    }
}
