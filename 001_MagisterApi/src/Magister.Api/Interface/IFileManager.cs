/*
 * Contract for downloaded files. DownloadFile fetches a URL through an HttpClient that the caller
 * supplies, with cancellation. OpenFile, GetFileInfo and DeleteFile address a file by URL plus
 * name, and DeleteOldDownloads works from a cut-off date.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.EventArgs;
    using global::Magister.Api.Model;
    using global::System;
    using global::System.Net.Http;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    public interface IFileManager
    {
        void OpenFile(string url, string fileName, string contentType = "");

        /// <summary>
        /// The size is an Int32, so sizes above int.MaxValue bytes cannot be passed.
        /// </summary>
        bool IsDiskSpaceAvailableForDownload(Int32 fileSize);

        /// <summary>
        /// urlQueryStringParameter defaults to an empty string, and the token allows the download
        /// to be cancelled.
        /// </summary>
        Task DownloadFile(HttpClient httpClient, string url, string desiredFileName, CancellationToken ct, string urlQueryStringParameter = "");

        /// <summary>
        /// FileInfo resolves from the imported Magister.Api namespaces, because System.IO is not
        /// imported.
        /// </summary>
        FileInfo GetFileInfo(string url, string fileName);

        void DeleteFile(string url, string fileName);

        void DeleteOldDownloads(DateTime deleteBeforeDate);

        /// <summary>
        /// These events use EventHandler&lt;DownloadEventArgs&gt;, not DownloadingFileHandler as in
        /// IBijlagenProvider, so a delegate instance of one type cannot be subscribed to the
        /// other's events without wrapping it.
        /// </summary>
        event EventHandler<DownloadEventArgs> OnDownloading;

        event EventHandler<DownloadEventArgs> OnDownloadCompleted;

        event EventHandler<DownloadEventArgs> OnDownloadPaused;
    }
}
