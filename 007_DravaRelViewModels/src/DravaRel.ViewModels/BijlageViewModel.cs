/*
 * Backs the view of one message attachment. A tap opens the attachment if it is already
 * downloaded; otherwise it starts a download, or cancels the one in progress. The subscription
 * handle in DownloadStream serves as the download state: IsDownloading is true only while it is
 * non-null. Progress updates and the clearing of that handle are both marshalled to the main
 * thread. Disposing the view model stops any running download.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Berichten;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using static DravaRel.Models.Extensions.ObservableExtensions;

namespace DravaRel.ViewModels
{
    public class BijlageViewModel : SimpleViewModelBase, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _downloadPercentage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDisposable _downloadStream;

        public BijlageViewModel(IModel model, IServices services, Bijlage bijlage) : base(model, services)
        {
            Bijlage = bijlage ?? throw new ArgumentNullException(nameof(bijlage));

            if (Bijlage.IsDownloaded)
            {
                // An attachment that is already on the device starts at 1, the same value shown
                // for a finished download.
                DownloadPercentage = 1;
            }
        }

        public Bijlage Bijlage { get; }

        public bool IsDownloading => DownloadStream != null;

        public double DownloadPercentage
        {
            get => _downloadPercentage;
            internal set
            {
                if (_downloadPercentage == value) return;
                _downloadPercentage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The choice between opening and downloading is made at tap time, so one command covers
        /// both states.
        /// </summary>
        public ICommand BijlageClickedCommand => Commands.GetLogCommand(() => Bijlage.IsDownloaded ? OpenBijlage() : ToggleDownload());

        internal IDisposable DownloadStream
        {
            get => _downloadStream;
            set
            {
                if (Equals(_downloadStream, value)) return;
                _downloadStream = value;
                // IsDownloading is derived from this field and is never stored, so its change must
                // be raised here as well.
                OnPropertyChanged(nameof(IsDownloading));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Calling this always throws, so this view model only gets its data through its
        /// constructor.
        /// </summary>
        public override IObservable<Unit> Initialize(INavigationParameters parameters) => throw new InvalidOperationException();

        /// <summary>
        /// Because this is async void, Dispose returns to its caller before StopDownload's delay
        /// has finished.
        /// </summary>
        public async void Dispose()
        {
            await StopDownload();
        }

        private async Task ToggleDownload()
        {
            if (DownloadStream == null)
            {
                DownloadStream = StartDownload();
            }
            else
            {
                await StopDownload();
            }
        }

        private async Task OpenBijlage()
        {
            await Model.Berichten.OpenBijlage(Bijlage);
        }

        private IDisposable StartDownload()
        {
            // Each progress value is written on the main thread. When the sequence finishes,
            // DownloadStream is reset to null, which turns IsDownloading off. Errors go to the
            // default handler from Services.
            return Model
                .Berichten.DownloadBijlage(Bijlage)
                .DoOnMainThread(percentage => DownloadPercentage = percentage)
                .FinallyOnMainThread(() => DownloadStream = null)
                .SubscribeDefaultOnError(Services);
        }

        private async Task StopDownload()
        {
            if (DownloadStream != null)
            {
                // Disposing does not null the field here; the finally handler set up in
                // StartDownload does that.
                DownloadStream.Dispose();
                await Task.Delay(500);
            }
        }
    }
}
