/*
 * Lets the user pick several files with the Xamarin.Essentials picker and returns them as a list
 * without null entries, or an empty sequence when the picker returns null. It also wraps a file's
 * byte length in a BestandInfo.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Entities.Berichten;
using Xamarin.Essentials;

namespace DravaRel.ViewModels.Services
{
    public class FileSystemService : IFileSystemService
    {
        public async Task<IEnumerable<FileResult>> PickMultipleFilesAsync()
        {
            var result = await FilePicker.PickMultipleAsync();

            return result?.Where(file => file != null).ToList() ?? Enumerable.Empty<FileResult>();
        }

        public BestandInfo GetFileInfo(string path) => new BestandInfo(new FileInfo(path).Length);
    }
}
