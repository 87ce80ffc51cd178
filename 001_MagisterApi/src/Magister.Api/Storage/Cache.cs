/*
 * Keeps four per-user data sets in memory and persists each one as its own JSON file through
 * IFileHelper. Load and Save find the matching property by reflection on the requested type. The
 * file name is the user id followed by a fixed name for that type. Load reads from disk only while
 * the property is null, so after Invalidate the next Load reads the file again. Delete removes
 * both the files and the in-memory values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Model.Toestemmingen;

namespace Magister.Api.Storage
{
    public class Cache : ICache
    {
        private readonly IFileHelper fileHelper;

        /// <summary>
        /// Maps each cached type to its file-name suffix and also defines which types
        /// GetCacheFileName accepts.
        /// </summary>
        private Dictionary<Type, string> filenameByType;

        public Cache(IFileHelper fileHelper)
        {
            this.fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));

            filenameByType = new Dictionary<Type, string>();
            FillFileNamesByTypes();
        }

        public LaatsteCijfers LaatsteCijfers { get; set; }
        public Absenties Absenties { get; set; }
        public Uitnodigingen Uitnodigingen { get; set; }
        public Toestemmingen Toestemmingen { get; set; }

        public T Load<T>(Guid userId) where T : class
        {
            // Each property has a distinct type, so this picks at most one property; for any other
            // T the method returns null.
            var propInfo = typeof(Cache).GetRuntimeProperties().FirstOrDefault(pr => pr.PropertyType == typeof(T));
            if (propInfo != null)
            {
                // A disk read happens only while the slot is empty; a value already in the slot is
                // returned as it is.
                if (propInfo.GetValue(this) == null)
                {
                    var filename = GetCacheFileName(typeof(T), userId);
                    if (!string.IsNullOrWhiteSpace(filename))
                    {
                        var obj = fileHelper.LoadFile<T>(filename);
                        // Whatever LoadFile returns is stored here; if that is null, the next call
                        // reads the file again.
                        propInfo.SetValue(this, obj);
                    }
                }
                return propInfo.GetValue(this) as T;
            }
            return null;
        }

        /// <summary>
        /// Writes the current in-memory value, which may be null, to the file of type T.
        /// </summary>
        public void Save<T>(Guid userId)
        {
            var propInfo = typeof(Cache).GetRuntimeProperties().FirstOrDefault(pr => pr.PropertyType == typeof(T));
            if (propInfo != null)
            {
                var filename = GetCacheFileName(typeof(T), userId);
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    fileHelper.SaveFile(filename, propInfo.GetValue(this));
                }
            }
        }

        /// <summary>
        /// Clears memory only; the files stay, so a later Load restores their contents.
        /// </summary>
        public void Invalidate()
        {
            foreach (var propInfo in typeof(Cache).GetRuntimeProperties())
            {
                if (propInfo != null)
                {
                    propInfo.SetValue(this, null);
                }
            }
        }

        /// <summary>
        /// GetCacheFileName throws ArgumentException for any property type missing from
        /// filenameByType, so every property added to Cache needs an entry in FillFileNamesByTypes.
        /// </summary>
        public void Delete(Guid userId)
        {
            foreach (var propInfo in typeof(Cache).GetRuntimeProperties())
            {
                if (propInfo != null)
                {
                    var filename = GetCacheFileName(propInfo.PropertyType, userId);
                    if (!string.IsNullOrWhiteSpace(filename))
                    {
                        fileHelper.Delete(filename);
                        propInfo.SetValue(this, null);
                    }
                }
            }
        }

        private string GetCacheFileName(Type type, Guid userId)
        {
            if (filenameByType.TryGetValue(type, out var filename))
            {
                // The Guid in its default string form is joined to the suffix with no separator,
                // for example the id followed directly by "Absenties.json".
                return userId + filename;
            }

            throw new ArgumentException($"{type} not supported", nameof(type));
        }

        private void FillFileNamesByTypes()
        {
            // Each type may appear only once, because Dictionary.Add throws on a duplicate key.
            filenameByType.Add(typeof(LaatsteCijfers), "LaatsteCijfers.json");
            filenameByType.Add(typeof(Absenties), "Absenties.json");
            filenameByType.Add(typeof(Uitnodigingen), "Uitnodigingen.json");
            filenameByType.Add(typeof(Toestemmingen), "Toestemmingen.json");
        }
    }
}
