/*
 * Maps downloaded attachments to files in a cache folder, where they can be measured, appended to,
 * deleted, listed and opened. GetDownloadFile gives each source URL its own subfolder of
 * DownloadDirectory, named from a hash of the URL. The file name inside it has characters the
 * platform rejects replaced. LocalFile then works on that path: it writes only by appending and
 * removes its subfolder once the folder is empty. GetFiles wraps every file found under a
 * directory, and OpenFile hands an existing file to the platform launcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DravaRel.Utils.Services
{
    public interface IFile
    {
        string FileName { get; }

        DateTime CreationTimeUtc { get; }

        long? GetFileSize();

        Stream GetFileStream(int bufferSize);

        void Delete();
    }

    public interface IFileHelper
    {
        IFile GetDownloadFile(Uri source, string fileName);

        IEnumerable<IFile> GetFiles(string directory);

        Task OpenFile(string fileName);
    }

    public class LocalFile : IFile
    {
        public LocalFile(string fileName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public string FileName { get; }

        /// <summary>
        /// A missing file reports DateTime.MinValue instead of throwing, which is older than any
        /// real file.
        /// </summary>
        public DateTime CreationTimeUtc => File.Exists(FileName) ? File.GetCreationTimeUtc(FileName) : DateTime.MinValue;

        /// <summary>
        /// Gives null, not zero, for a missing file, so an empty file can be told from an absent
        /// one.
        /// </summary>
        public long? GetFileSize() => File.Exists(FileName) ? new FileInfo(FileName).Length : (long?)null;

        public Stream GetFileStream(int bufferSize)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            // Append mode continues a partly written file, so a caller that needs a fresh copy
            // must call Delete first; FileShare.Read lets others read while it is written.
            return new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.Read, bufferSize);
        }

        public void Delete()
        {
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            var directory = Path.GetDirectoryName(FileName);
            // The per-URL folder is removed only once it is empty, and the shared download folder
            // itself is always kept.
            if (Directory.Exists(directory) && !Directory.EnumerateFileSystemEntries(directory).Any()
                && !string.Equals(directory, FileHelper.DownloadDirectory, StringComparison.Ordinal))
            {
                Directory.Delete(directory);
            }
        }
    }

    public class FileHelper : IFileHelper
    {
        public static string DownloadDirectory => Path.Combine(FileSystem.CacheDirectory, "Bijlagen");

        public IFile GetDownloadFile(Uri source, string fileName)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            string folder;
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source.AbsoluteUri));
                // The first 8 of the 32 hash bytes become 16 hex characters. The same URL always
                // lands in the same folder, and two URLs with the same file name do not overwrite
                // each other.
                folder = string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
            }

            return new LocalFile(Path.Combine(DownloadDirectory, folder, SafeFileName(fileName)));
        }

        public IEnumerable<IFile> GetFiles(string directory)
        {
            if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
            {
                return Enumerable.Empty<IFile>();
            }
            return Directory.EnumerateFiles(directory, "*", SearchOption.AllDirectories)
                .Select(f => (IFile)new LocalFile(f))
                .ToList();
        }

        public Task OpenFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Bestand niet gevonden", fileName);
            }
            return Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(fileName) });
        }

        private static string SafeFileName(string fileName)
        {
            // A blank name falls back to a fixed default, and each invalid character becomes '_';
            // for example, "a/b.pdf" gives "a_b.pdf".
            var name = string.IsNullOrWhiteSpace(fileName) ? "bijlage" : fileName;
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }
    }
}
