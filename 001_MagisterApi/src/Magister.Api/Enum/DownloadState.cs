/*
 * Download states in which Ready and DownloadDeleted equal NotDownloaded (0), and Canceling equals
 * Partial (3).
 */
namespace Magister.Api.Enum
{
    public enum DownloadState
    {
        NotDownloaded = 0,
        Downloaded = 1,
        Downloading = 2,
        Partial = 3,
        Ready = 0,
        DownloadDeleted = 0,
        Canceling = 3
    }
}
