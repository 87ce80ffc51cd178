/*
 * Contract for handling attachment sources and the files they produce; it reports progress through
 * three events typed by DownloadingFileHandler.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.EventArgs;
    using global::Magister.Api.Model;
    using global::Magister.Api.Model.Base;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    public interface IBijlagenProvider
    {
        event DownloadingFileHandler OnDownloading;

        event DownloadingFileHandler OnDownloadCompleted;

        event DownloadingFileHandler OnDownloadPaused;

        /// <summary>
        /// The CancellationToken lets a caller cancel HandleBron while it runs.
        /// </summary>
        Task HandleBron(BaseBijlage bron, CancellationToken ct);
        void DeleteFile(string url, string fileName);
        /// <summary>
        /// FileInfo resolves from the imported Magister.Api namespaces, because System.IO is not
        /// imported here.
        /// </summary>
        FileInfo GetFileInfo(string url, string fileName);
    }
}
