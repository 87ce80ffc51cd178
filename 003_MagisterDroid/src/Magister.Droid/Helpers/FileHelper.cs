/*
 * Stores and restores objects as JSON files in the app data directory, registered with the
 * Xamarin.Forms dependency service as the IFileHelper implementation. Load, save and delete each
 * turn the name into a path through CachePath and lock on an object kept per file name in _locks.
 * Calls on the same name therefore run one at a time, while different names proceed in parallel.
 * Loading and deleting report errors and carry on; saving lets exceptions reach the caller.
 */
using Magister.Api.Interface;
using Magister.Api.Helper;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Concurrent;

[assembly: Xamarin.Forms.Dependency(typeof(Magister.Droid.Helpers.FileHelper))]
namespace Magister.Droid.Helpers
{
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// Read object from filesystem
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public T LoadFile<T>(string fileName)
        {
            // Stays default(T), for example null for a class type, when the name is blank, the
            // file is missing or its content can't be deserialized.
            T obj = default(T);

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var path = CachePath(fileName);

                // GetOrAdd may build more than one lock object when threads race, but every caller
                // gets back the single stored one, so all of them lock the same instance.
                lock (_locks.GetOrAdd(fileName, id => new object()))
                {
                    if (FileExists(path))
                    {
                        try
                        {
                            using (StreamReader reader = new StreamReader(path))
                            {
                                // Reading happens inside the lock so a concurrent SaveFile on the
                                // same name can't rewrite the file halfway through.
                                obj = (T)new JsonSerializer().Deserialize(reader, typeof(T));
                            }
                        }
                        catch (Exception e)
                        {
                            Magister.Api.Helper.Helpers.ReportError(e, "FileHelper.LoadFile", e?.Message);
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Delete file
        /// </summary>
        /// <param name="fileName"></param>
        public void Delete(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var path = CachePath(fileName);

                lock (_locks.GetOrAdd(fileName, id => new object()))
                {
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (Exception e)
                    {
                        Magister.Api.Helper.Helpers.ReportError(e, "FileHelper.Delete", e?.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Write object to filesystem
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fileName"></param>
        public void SaveFile(string fileName, object data)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var path = CachePath(fileName);

                lock (_locks.GetOrAdd(fileName, id => new object()))
                {
                    string json = JsonConvert.SerializeObject(data);
                    // WriteAllText replaces any existing content; unlike LoadFile and Delete, a
                    // serialization or I/O failure propagates to the caller.
                    File.WriteAllText(path, json);
                }
            }
        }

        private string CachePath(string filename)
        {
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // The name is appended to the prefix with no separator, so "user" becomes
                // AppDataDirectory/M6Cacheuser.
                return System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "M6Cache" + filename);
            }
            else
            {
                return string.Empty;
            }
        }

        private bool FileExists(string fullPath)
        {
            return !string.IsNullOrWhiteSpace(fullPath) && File.Exists(fullPath);
        }

        /// <summary>
        /// One lock per distinct file name, added on first use and never removed.
        /// </summary>
        private ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();
    }
}
