/*
 * Delegate type for download events that receives the raising object and a DownloadEventArgs;
 * IBijlagenProvider declares its three events with it.
 */
namespace Magister.Api.EventArgs
{
    public delegate void DownloadingFileHandler(object source, DownloadEventArgs e);
}
