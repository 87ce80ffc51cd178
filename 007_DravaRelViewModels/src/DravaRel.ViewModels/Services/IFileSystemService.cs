/*
 * Contract that FileSystemService implements: pick several files, or get a BestandInfo for a path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DravaRel.Models.Entities.Berichten;
using Xamarin.Essentials;

namespace DravaRel.ViewModels.Services
{
    public interface IFileSystemService
    {
        Task<IEnumerable<FileResult>> PickMultipleFilesAsync();

        BestandInfo GetFileInfo(string path);
    }
}
