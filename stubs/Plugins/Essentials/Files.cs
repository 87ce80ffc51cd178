// Stand-in for Xamarin.Essentials (not served): FileResult/ReadOnlyFile/FileBase over a real file path, and FilePicker, which
// returns the files the host queued with Plugins.PhoneState.AddFileToPick (none queued = the user cancelled).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugins;

namespace Xamarin.Essentials
{
    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; set; }
        /// <summary>
        /// Stays null unless set, whereas Xamarin.Essentials works the content type out from the
        /// file extension.
        /// </summary>
        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }

        public ReadOnlyFile(string fullPath, string contentType) : base(fullPath) => ContentType = contentType;
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// The options are ignored here.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) =>
            Task.FromResult(PhoneState.TakeFilesToPick(false).Select(p => new FileResult(p)).FirstOrDefault());

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var files = PhoneState.TakeFilesToPick(true);
            return Task.FromResult(files.Count == 0 ? null : files.Select(p => new FileResult(p)).ToList().AsEnumerable());
        }
    }
}
