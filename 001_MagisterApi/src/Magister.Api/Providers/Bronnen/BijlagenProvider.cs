/*
 * Handles attachments of type Bestand: a local copy is opened when its size already reaches the
 * expected Grootte, otherwise it is downloaded over an HTTP client set up from the active user
 * account. Each operation resolves an IFileManager from the DependencyContainer at call time, so
 * no file manager is kept between calls. While a download runs, the file manager's progress,
 * completion and pause events are relayed through this class's own events and unhooked again
 * afterwards. FileManagerException failures are logged when flagged and rethrown as
 * ProviderException with Error severity; the broader catches rethrow as Failure with a general
 * message.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Magister.Api.EventArgs;
using Magister.Api.Exceptions;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model.Base;
using Magister.Api.Providers.Base;
using FileInfo = Magister.Api.Model.FileInfo;
using Magister.Api.Interface.Implementation;

namespace Magister.Api.Providers
{
    public class BijlagenProvider : IBijlagenProvider
    {
        private readonly IUserAccountsCache userAccountsCache;
        private readonly IInfoService infoService;

        /// <summary>
        /// Raised only while TryDownloadAsync has its handlers attached to a file manager.
        /// </summary>
        public event DownloadingFileHandler OnDownloading;
        public event DownloadingFileHandler OnDownloadCompleted;
        public event DownloadingFileHandler OnDownloadPaused;

        public BijlagenProvider([NotNull] IUserAccountsCache userAccountsCache, [NotNull] IInfoService infoService)
        {
            this.userAccountsCache = userAccountsCache ?? throw new ArgumentNullException(nameof(IUserAccountsCache));
            this.infoService = infoService ?? throw new ArgumentNullException(nameof(IInfoService));
        }

        /// <summary>
        /// Does nothing for any other BronSoort. The file is not opened in the same call that
        /// downloads it: with Grootte 2048, a 1024-byte local copy is downloaded, while a 2048-byte
        /// copy is opened.
        /// </summary>
        public async Task HandleBron([NotNull] BaseBijlage bron, [NotNull] CancellationToken ct)
        {
            if (bron.BronSoort == Enum.BronSoort.Bestand)
            {
                try
                {
                    var fileManager = DependencyContainer.Instance.Resolve<IFileManager>();

                    // Als het file nog niet bestaat op het opgevraagde pad, of als het een corrupt bestand is (totale grootte is kleiner dan die in de Grootte property),
                    // gaan we downloaden om deze te vervangen.
                    if (fileManager.GetFileInfo(bron.Url, bron.Naam).Size < bron.Grootte)
                        await TryDownloadAsync(bron, ct).ConfigureAwait(false);
                    else
                    {
                        OpenFile(bron.Url, bron.Naam, bron.ContentType);
                    }
                }
                catch (FileManagerException e)
                {
                    // LogThis decides only whether the error is reported; the exception is wrapped
                    // either way.
                    if (e.LogThis)
                        Helper.Helpers.ReportError(e, nameof(HandleBron), e.Message);
                    throw new ProviderException(e.Message, e, ProviderExceptionSeverity.Error);
                }
                catch (System.Exception e)
                {
                    // Every other exception is reported unconditionally and replaced by a Failure
                    // that carries the general message instead of its own.
                    Helper.Helpers.ReportError(e, nameof(HandleBron), e.Message);
                    throw new ProviderException(ProviderResources.ERROR_GENERAL, e, ProviderExceptionSeverity.Failure);
                }
            }
        }

        /// <summary>
        /// Returns false without any network work when the device is offline, and true once
        /// DownloadFile has completed; a failing download throws instead of returning false, and
        /// exceptions other than FileManagerException pass through unwrapped.
        /// </summary>
        public async Task<bool> TryDownloadAsync(BaseBijlage bron, CancellationToken ct)
        {
            // Declared outside the try so the finally block can unhook the handlers; it stays null
            // when the failure happens before the file manager is resolved.
            IFileManager fileManager = null;

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The token is made valid first because the bearer header below is read from the
                // active account right after.
                await userAccountsCache.ActiveUserEnsureValidToken();

                try
                {
                    // The client is disposed when the try block ends, after DownloadFile has
                    // completed or thrown.
                    using var networkController = (MHttpClient)DependencyContainer.Instance.Resolve<IMHttpClient>();
                    // Set default headers.
                    networkController.SetDefaultHeaders(infoService.AppVersion);

                    // Set Bearer.
                    networkController.SetBearerToken(userAccountsCache.ActiveUserAccount.IAMAccessTokenF);

                    // Set the API URL
                    networkController.BaseAddress = new System.Uri(userAccountsCache.ActiveUserAccount?.SchoolHost ?? string.Empty);

                    fileManager = DependencyContainer.Instance.Resolve<IFileManager>();
                    // Handlers are attached per call and removed in finally; if the container
                    // hands back a shared file manager, leaving them attached would relay each
                    // later event once more for every earlier download.
                    fileManager.OnDownloading += FileManager_OnDownloading;
                    fileManager.OnDownloadCompleted += FileManager_OnDownloadCompleted;
                    fileManager.OnDownloadPaused += FileManager_OnDownloadpaused;

                    await fileManager.DownloadFile(networkController, bron.Url, bron.Naam, ct, bron.UrlQueryStringParameters).ConfigureAwait(false);

                    return true;
                }
                catch (FileManagerException e)
                {
                    // The log text prefers the inner exception's message when one is present,
                    // while the rethrown exception keeps the outer message.
                    if (e.LogThis)
                        Helper.Helpers.ReportError(e, "Download", e.InnerException == null ? e.Message : e.InnerException.Message);

                    throw new ProviderException(e.Message, e, ProviderExceptionSeverity.Error);
                }
                finally
                {
                    if (fileManager != null)
                    {
                        fileManager.OnDownloading -= FileManager_OnDownloading;
                        fileManager.OnDownloadCompleted -= FileManager_OnDownloadCompleted;
                        fileManager.OnDownloadPaused -= FileManager_OnDownloadpaused;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Same FileManagerException wrapping as HandleBron; other exceptions pass through
        /// unwrapped.
        /// </summary>
        private void OpenFile(string url, string fileName, string contentType)
        {
            try
            {
                var fileManager = DependencyContainer.Instance.Resolve<IFileManager>();
                fileManager.OpenFile(url, fileName, contentType);
            }
            catch (FileManagerException e)
            {
                if (e.LogThis)
                    Helper.Helpers.ReportError(e, nameof(OpenFile), e.Message);
                throw new ProviderException(e.Message, e, ProviderExceptionSeverity.Error);
            }
        }
        /// <summary>
        /// Deletes only when FileExists reports a non-empty local file, so a missing or zero-byte
        /// file is left alone without error.
        /// </summary>
        public void DeleteFile(string url, string fileName)
        {
            try
            {
                var fileManager = DependencyContainer.Instance.Resolve<IFileManager>();
                if (FileExists(url, fileName))
                    fileManager.DeleteFile(url, fileName);
            }
            catch (FileManagerException e)
            {
                if (e.LogThis)
                    Helper.Helpers.ReportError(e, nameof(DeleteFile), e.Message);
                throw new ProviderException(e.Message, e, ProviderExceptionSeverity.Error);
            }
        }
        /// <summary>
        /// Unlike the other members, failures here are neither reported nor wrapped.
        /// </summary>
        public FileInfo GetFileInfo(string url, string fileName)
            => DependencyContainer.Instance.Resolve<IFileManager>().GetFileInfo(url, fileName);

        /// <summary>
        /// Same size test that HandleBron applies inline: a local size of 0 against totalFileSize
        /// 500 gives true, 500 against 500 gives false.
        /// </summary>
        private bool FileNeedsDownloading(string url, string fileName, long totalFileSize)
        {
            try
            {
                var fileManager = DependencyContainer.Instance.Resolve<IFileManager>();
                return fileManager.GetFileInfo(url, fileName).Size < totalFileSize;
            }
            catch (System.Exception e)
            {
                Helper.Helpers.ReportError(e, nameof(FileNeedsDownloading), e.Message);
                throw new ProviderException(ProviderResources.ERROR_GENERAL, e, ProviderExceptionSeverity.Failure);
            }
        }
        private bool FileExists(string url, string fileName)
        {
            try
            {
                var fileManager = DependencyContainer.Instance.Resolve<IFileManager>();
                // A size of 0 counts as absent, so an empty file is treated the same as a missing
                // one.
                return fileManager.GetFileInfo(url, fileName).Size > 0;
            }
            catch (System.Exception e)
            {
                Helper.Helpers.ReportError(e, nameof(FileExists), e.Message);
                throw new ProviderException(ProviderResources.ERROR_GENERAL, e, ProviderExceptionSeverity.Failure);
            }
        }


        /// <summary>
        /// The sender is passed on unchanged, so listeners see the file manager rather than this
        /// provider.
        /// </summary>
        private void FileManager_OnDownloading(object sender, DownloadEventArgs e)
        {
            // Re-raise the event
            OnDownloading?.Invoke(sender, e);
        }
        private void FileManager_OnDownloadCompleted(object sender, DownloadEventArgs e)
        {
            // Re-raise the event
            OnDownloadCompleted?.Invoke(sender, e);
        }
        private void FileManager_OnDownloadpaused(object sender, DownloadEventArgs e)
        {
            // Re-raise the event
            OnDownloadPaused?.Invoke(sender, e);
        }
    }
}
