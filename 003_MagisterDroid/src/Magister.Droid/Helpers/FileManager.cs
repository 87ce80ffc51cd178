/*
 * Downloads files into the app's cache directory, in a folder tree mirroring the URL's segments.
 * When the server sends Accept-Ranges, it resumes from a partly downloaded file, and it reports
 * progress, completion and pause through three events. Every path is built from url and file name
 * through GetDirectoryPath, so the same pair must reach DownloadFile, OpenFile, GetFileInfo and
 * DeleteFile to address one file. A cancelled download keeps its partial file, which the next call
 * resumes. Other failures delete it and rethrow as FileManagerException with Url, FileName and
 * LogThis set.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Magister.Api.Interface;
using Magister.Api.EventArgs;
using Magister.Api.Exceptions;
using Magister.Core.Resource;
using Magister.Api.Model;
using Magister.Api.Helper;
using Android.Content;
using Android.OS;
using FileInfo = Magister.Api.Model.FileInfo;

namespace Magister.Droid.Helpers
{
    public class FileManager : IFileManager
    {
        // Events
        public event EventHandler<DownloadEventArgs> OnDownloading;
        /// <summary>
        /// Raised when the bytes written equal the expected total exactly; a stream that stops
        /// short raises neither this nor a pause.
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnDownloadCompleted;
        /// <summary>
        /// Raised instead of an exception when the download stops through cancellation; the partial
        /// file stays on disk.
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnDownloadPaused;

        /// <summary>
        /// Download the file in the background
        /// </summary>
        /// <param name="httpClient">The HTTPClient used to make the request</param>
        /// <param name="url">The URL pointing towards the file</param>
        /// <param name="desiredFileName">The desired name of file on the device</param>
        /// <param name="ct">Cancellationtoken</param>
        /// <param name="urlQueryStringParameter">1 URLParameter. Complete this parameter with of start of a query string (beginning with a '?' and containing 1 parameter, in querystring format (parameter=value). This parameter is added to the end of the request url. Why do we use this construction instead of a full oData query string? -> because we want to prevent 304 when a file gets downloaded again</param>
        /// <returns>Task</returns>
        public async Task DownloadFile(HttpClient httpClient, string url, string desiredFileName, CancellationToken ct, string urlQueryStringParameter = "")
        {
            // Starts empty so the catch blocks can still call DeleteFileOnException if building
            // the path throws; deleting an empty path fails silently there.
            var absolutePath = string.Empty;
            // Declared outside the try so the pause handlers can report how far the download got.
            long totalBytesRead = 0L;
            long totalFileSize = 0L;
            try
            {
                int percentage = 0;
                absolutePath = GetOrCreateAbsolutePath(url, desiredFileName);
                var fileInfo = new System.IO.FileInfo(absolutePath);
                long fileSizeInBytes = 0L;
                // An existing file of, say, 400 bytes counts as the first 400 bytes of the
                // download: counting starts at 400 and the stream is opened for appending.
                fileSizeInBytes = (fileInfo.Exists ? fileInfo.Length : 0L);
                totalBytesRead = fileSizeInBytes;
                FileMode fileMode = (fileInfo.Exists ? FileMode.Append : FileMode.Create);

                // Requests everything from the current length onward, e.g. bytes=400- or bytes=0-
                // for a new file. As a default header it also accompanies later requests sent
                // through this HttpClient until changed.
                httpClient.DefaultRequestHeaders.Range = new System.Net.Http.Headers.RangeHeaderValue(fileSizeInBytes, (long?)null);
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
                // 1 KB chunks instead of being buffered in memory.
                using (var response = await httpClient.GetAsync(url + urlQueryStringParameter, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    // A non-success status throws HttpRequestException, which the last catch
                    // wraps, deleting the partial file unless the token was cancelled.
                    response.EnsureSuccessStatusCode();
                    // Without Accept-Ranges the whole file is expected, so the partial file is
                    // deleted and writing restarts at zero with CreateNew, which throws if the
                    // file still exists.
                    if (response.Headers?.AcceptRanges?.Any() != true)
                    {
                        fileMode = FileMode.CreateNew;
                        totalBytesRead = 0;
                        if (fileInfo.Exists)
                        {
                            DeleteFile(url, desiredFileName);
                        }
                    }

                    using (Stream downloadStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        using (var fileStream = new FileStream(absolutePath, fileMode, System.IO.FileAccess.Write, System.IO.FileShare.None, 1024, System.IO.FileOptions.Asynchronous))
                        {
                            // Counts only the bytes of this response; without a Content-Length
                            // header, Value throws InvalidOperationException, which the last catch
                            // wraps as a general download error.
                            long contentLength = response.Content.Headers.ContentLength.Value;
                            // Example: 400 bytes on disk and a 600-byte response give a total of
                            // 1000.
                            totalFileSize = contentLength + totalBytesRead;
                            var read = new byte[1024];
                            int num;
                            // Passing the token to ReadAsync and WriteAsync lets cancellation stop
                            // the loop mid-stream and reach the cancellation handler.
                            while ((num = await downloadStream.ReadAsync(read, 0, read.Length, ct)) > 0)
                            {
                                await fileStream.WriteAsync(read, 0, num, ct);
                                totalBytesRead += num;

                                // Below the total, progress is raised only when the rounded
                                // percentage changes, so a 100 000-byte file read in 1 KB chunks
                                // fires Downloading about once per percent rather than once per
                                // chunk.
                                if (System.Math.Abs(totalBytesRead) < totalFileSize)
                                {
                                    var calculated = GetPercentage(contentLength, totalBytesRead);
                                    if (percentage != calculated)
                                    {
                                        percentage = calculated;
                                        var eventArgsProgress = CreateDownloadEventArgs(url, desiredFileName, totalFileSize, totalBytesRead);
                                        Downloading(eventArgsProgress);
                                    }
                                }
                                else if (DownloadComplete(totalFileSize, totalBytesRead))
                                {
                                    // Reached when the count equals the total exactly, normally on
                                    // the last chunk.
                                    var eventArgsProgressCompleted = CreateDownloadEventArgs(url, desiredFileName, totalFileSize, totalBytesRead);
                                    Completed(eventArgsProgressCompleted);
                                }
                            }
                        }
                    }
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // Directory not exists
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_DOWNLOAD_GENERAL, ex);
                fileManagerException.Url = url;
                fileManagerException.FileName = desiredFileName;
                fileManagerException.LogThis = true;
                // Removing the partial file means the next attempt starts from byte zero instead
                // of resuming.
                DeleteFileOnException(absolutePath);
                throw fileManagerException;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not rethrown: listeners get the pause with the bytes written so
                // far, and the file is kept so the next call resumes from its length.
                // TaskCanceledException derives from OperationCanceledException and lands here
                // too.
                var eventArgsProgressCompleted = CreateDownloadEventArgs(url, desiredFileName, totalFileSize, totalBytesRead);
                Paused(eventArgsProgressCompleted);
            }
            catch (FileManagerException ex)
            {
                //Filemanager specific exceptions
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_DOWNLOAD_GENERAL, ex);
                // A FileManagerException from inside the download is wrapped again with the
                // general message, keeping the original as inner exception.
                fileManagerException.Url = url;
                fileManagerException.FileName = desiredFileName;
                fileManagerException.LogThis = true;
                DeleteFileOnException(absolutePath);
                throw fileManagerException;
            }
            catch (WebException ex)
            {
                string message = string.Empty;
                // Connection failures get their own user messages, and LogThis is false here,
                // unlike on the other failure paths.
                switch (ex.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                        message = FileManagerStrings.ERROR_CONNECTION_GENERAL;
                        break;
                    case WebExceptionStatus.ConnectionClosed:
                        message = FileManagerStrings.ERROR_CONNECTION_CLOSED;
                        break;
                    default:
                        message = FileManagerStrings.ERROR_DOWNLOAD_GENERAL;
                        break;
                }

                var fileManagerException = new FileManagerException(message, ex);
                fileManagerException.Url = url;
                fileManagerException.FileName = desiredFileName;
                fileManagerException.LogThis = false;
                DeleteFileOnException(absolutePath);
                throw fileManagerException;
            }
            // Catch other general exceptions
            catch (Exception ex)
            {
                // An exception of any other type still counts as a pause once the token is
                // cancelled, keeping the partial file; otherwise it is wrapped, logged and the
                // file deleted.
                if (ct.IsCancellationRequested)
                {
                    var eventArgsProgressCompleted = CreateDownloadEventArgs(url, desiredFileName, totalFileSize, totalBytesRead);
                    Paused(eventArgsProgressCompleted);
                } else
                {
                    var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_DOWNLOAD_GENERAL, ex);
                    fileManagerException.Url = url;
                    fileManagerException.FileName = desiredFileName;
                    fileManagerException.LogThis = true;
                    DeleteFileOnException(absolutePath);
                    throw fileManagerException;
                }
            }
        }

        /// <summary>
        /// Open file, search for installed apps to handle it
        /// </summary>
        /// <param name="url">The URL pointing towards the file</param>
        /// <param name="fileName">The desired name of file on the device</param>
        /// <param name="contentType">Contenttype (determined from URL?)</param>
        public void OpenFile(string url, string fileName, string contentType)
        {
            try
            {
                // The path goes through GetOrCreateAbsolutePath, so the folder tree is created if
                // it doesn't exist yet.
                var context = Android.App.Application.Context;
                Java.IO.File file = new Java.IO.File(GetOrCreateAbsolutePath(url, fileName));
                // Turns the private cache path into a content URI that other apps can be granted;
                // it needs a FileProvider registered under the package name plus .fileprovider
                // whose paths cover the downloads folder.
                var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(context, Android.App.Application.Context.PackageName + ".fileprovider", file);

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, contentType);
                // Grants the chosen app read access to this one content URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);

                // Show an app chooser
                Intent chooser = Intent.CreateChooser(intent, "Select app");
                // NewTask is required because the activity is started from the application
                // context, not from an activity.
                ActivityFlags flags = ActivityFlags.NewTask | ActivityFlags.ClearTop;
                chooser.SetFlags(flags);
                Android.App.Application.Context.StartActivity(chooser);
            }
            catch (DirectoryNotFoundException ex)
            {
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_DIRECTORY_NOT_FOUND, ex);
                fileManagerException.Url = url;
                fileManagerException.FileName = fileName;
                fileManagerException.LogThis = true;
                throw fileManagerException;
            }
            // Catch other general exceptions
            catch (Exception ex)
            {
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_FILE_OPEN, ex);
                fileManagerException.Url = url;
                fileManagerException.FileName = fileName;
                fileManagerException.LogThis = true;
                throw fileManagerException;
            }
        }

        /// <summary>
        /// Retrieves file infomation like file size
        /// </summary>
        /// <param name="url">The URL pointing towards the file</param>
        /// <param name="fileName">The desired name of file on the device</param>
        public FileInfo GetFileInfo(string url, string fileName)
        {
            var fileInfo = new FileInfo();

            try
            {
                // GetAbsolutePath creates no folders; a missing file gives Size 0 rather than an
                // exception.
                var info = new System.IO.FileInfo(GetAbsolutePath(url, fileName));
                if (info != null)
                {
                    fileInfo.Size = (info.Exists ? info.Length : 0);
                }
            }
            catch (FileNotFoundException)
            {
                //Do nothing
            }

            return fileInfo;
        }

        /// <summary>
        /// Delete local file
        /// </summary>
        /// <param name="url">The URL pointing towards the file</param>
        /// <param name="fileName">The desired name of file on the device</param>
        public void DeleteFile(string url, string fileName)
        {
            try
            {
                // File.Delete does nothing for a missing file but throws
                // DirectoryNotFoundException when the folder is absent, which is wrapped as a
                // delete error.
                System.IO.File.Delete(GetAbsolutePath(url, fileName));
            }
            catch (Exception ex)
            {
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_FILE_DELETE, ex);
                fileManagerException.Url = url;
                fileManagerException.FileName = fileName;
                fileManagerException.LogThis = true;
                throw fileManagerException;
            }
        }

        /// <summary>
        /// Checks if there is enough diskspace available on the device to write a local file
        /// </summary>
        /// <param name="fileSize">Size of file</param>
        /// <returns>Returns true if there is enough diskspace available, otherwise false</returns>
        public bool IsDiskSpaceAvailableForDownload(int fileSize)
        {
            // Free space is measured on the cache directory holding the downloads folder; an exact
            // fit, e.g. 1000 bytes free for a 1000-byte file, counts as available.
            long bytesNeeded = fileSize;
            return (GetDocumentsFolderFreeSize() - bytesNeeded) >= 0;
        }

        /// <summary>
        /// Deletes every file below downloads/api, subfolders included, last accessed before the
        /// given date. The first failure stops the walk, leaving files already removed deleted, and
        /// surfaces as an unlogged delete error.
        /// </summary>
        public void DeleteOldDownloads(DateTime deleteBeforeDate)
        {
            try
            {
                // Covers URLs whose first segment is api, since GetDirectoryPath turns each URL
                // segment into a folder.
                var basePath = DocumentsPath() + "/api";
                if (Directory.Exists(basePath))
                {
                    foreach (var file in System.IO.Directory.GetFiles(basePath, "*", SearchOption.AllDirectories))
                    {
                        if (File.GetLastAccessTime(file) < deleteBeforeDate)
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var fileManagerException = new FileManagerException(FileManagerStrings.ERROR_FILE_DELETE, ex);
                fileManagerException.Url = "";
                fileManagerException.FileName = "";
                fileManagerException.LogThis = false;
                throw fileManagerException;
            }
        }

        private bool DownloadComplete(long fileSizeInBytes, long ReadInBytes)
        {
            return fileSizeInBytes == ReadInBytes;
        }

        /// <summary>
        /// Rounds the read ratio to a whole percent with Math.Round's default to-even rule: 333 of
        /// 1000 gives 33, while 125 of 1000 gives 12.5, rounded to 12.
        /// </summary>
        private int GetPercentage(long fileSizeInBytes, long ReadInBytes)
        {
            int percentage = 0;
            try
            {
                percentage = (int)Math.Round(((double)ReadInBytes / (double)fileSizeInBytes) * 100);
            }
            catch (Exception)
            {
            }
            return percentage;
        }

        private long GetDocumentsFolderFreeSize()
        {
            // Free bytes on the volume holding the cache directory.
            return Android.App.Application.Context.CacheDir.FreeSpace;
        }

        private string DocumentsPath()
        {
            // Root of all downloads; Android may clear the cache directory when storage runs low,
            // so files here can vanish between calls.
            return System.IO.Path.Combine(Android.App.Application.Context.CacheDir.AbsolutePath, "downloads");
        }

        /// <summary>
        /// Also creates the folder tree, which DownloadFile and OpenFile need before a file stream
        /// or content URI can be made.
        /// </summary>
        private string GetOrCreateAbsolutePath(string url, string fileName)
        {
            string directoryPath = GetDirectoryPath(url);

            if (!Directory.Exists(directoryPath))
            {
                CreateDirectoryPath(directoryPath);
            }

            return Path.Combine(directoryPath, fileName);
        }

        private string GetDirectoryPath(string url)
        {
            var path = DocumentsPath();

            // Each slash-separated segment becomes one folder: "api/docs/5" maps to
            // CacheDir/downloads/api/docs/5. An empty segment, as from a double slash, leaves the
            // path unchanged because Path.Combine ignores an empty second part; a null url throws
            // here.
            foreach (var folder in url.Split('/', StringSplitOptions.None))
            {
                path = Path.Combine(path, folder);//Uri string looks like: HOST / dir1 / dir2 / file
            }

            return path;
        }

        private void CreateDirectoryPath(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        private string GetAbsolutePath(string url, string fileName)
        {
            return Path.Combine(GetDirectoryPath(url), fileName);
        }

        private void Downloading(DownloadEventArgs e)
        {
            // Copying the delegate first keeps a handler removed between check and call from
            // causing a NullReferenceException; handlers run on the download loop's thread, which
            // after ConfigureAwait(false) may be a pool thread.
            EventHandler<DownloadEventArgs> handler = OnDownloading;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Completed(DownloadEventArgs e)
        {
            EventHandler<DownloadEventArgs> handler = OnDownloadCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Paused(DownloadEventArgs e)
        {
            EventHandler<DownloadEventArgs> handler = OnDownloadPaused;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private DownloadEventArgs CreateDownloadEventArgs(string url, string fileName, long totalFileSize, long totalBytesRead)
        {
            var downloadEventArgs = new DownloadEventArgs
            {
                FileName = fileName,
                Url = url,
                TotalFileSize = totalFileSize,
                DownloadedFileSize = totalBytesRead,
            };
            return downloadEventArgs;
        }

        private void DeleteFileOnException(string path)
        {
            try
            {
                // Errors are swallowed so the caller's original exception, not a cleanup failure,
                // is the one rethrown.
                System.IO.File.Delete(path);
            }
            catch { }
        }
    }
}
