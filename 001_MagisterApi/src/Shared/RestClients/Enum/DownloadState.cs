namespace Magister.Api.Enum
{
    public enum DownloadState
    {
        NotDownloaded = 0,
        Downloaded = 1,
        Downloading = 2,
        Partial = 3
    }
}
