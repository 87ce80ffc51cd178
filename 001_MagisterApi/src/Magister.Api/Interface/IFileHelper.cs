/*
 * Saves any object under a file name, loads it back as T and deletes it by name.
 */
namespace Magister.Api.Interface
{
    using global::System;

    public interface IFileHelper
    {
        void SaveFile(string fileName, object data);

        T LoadFile<T>(string fileName);

        void Delete(string fileName);
    }
}
