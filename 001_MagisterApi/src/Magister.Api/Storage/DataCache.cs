/*
 * Keeps one Data object in memory for the current user account and persists it as a JSON file
 * named after the account Guid plus ".json" through ICacheIO. Load replaces Data with the stored
 * file or a new Data, and Save writes the current Data back. Both report errors through
 * Helpers.ReportError instead of throwing. HouseKeeping trims the in-memory Data only, so a Save
 * is needed afterwards for the trimming to reach the file.
 */
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Magister.Api.Storage
{
    public class DataCache : IDataCache
    {
        private ICacheIO cacheIO;

        public Data Data { get; private set; }

        public DataCache(ICacheIO cacheIO)
        {
            // Starts with an empty Data, so Data is usable before any Load.
            this.Data = new Data();
            this.cacheIO = cacheIO ?? throw new ArgumentNullException(nameof(cacheIO));
        }

        public void Save(Guid userAccountId)
        {
            // An empty account id is ignored and nothing is written.
            if (userAccountId == Guid.Empty)
            {
                return;
            }
            try
            {
                // The whole Data object, every list included, is serialized into a single string.
                var dataString = JsonConvert.SerializeObject(Data);
                cacheIO.SaveCache(DataCacheFileName(userAccountId), dataString, CacheType.Data);
            } catch (Exception e)
            {
                Helper.Helpers.ReportError(e, nameof(DataCache), $"Save: Fout bij serializeren DataCache:{e?.Message}");
            }
        }

        public void Load(Guid userAccountId)
        {
            // Cleared first, so a failed load leaves null here and the finally block substitutes a
            // new Data.
            Data = null;
            if (userAccountId == Guid.Empty)
            {
                // This return comes before the try, so the finally block does not run and Data
                // stays null after Load with an empty id; HouseKeeping checks for that.
                return;
            }
            try
            {
                if (cacheIO.CacheExists(DataCacheFileName(userAccountId), CacheType.Data))
                {
                    Data = cacheIO.LoadCache<Data>(DataCacheFileName(userAccountId), CacheType.Data);
                } else
                {
                    Data = new Data();
                }
            } catch (Exception e)
            {
                Helper.Helpers.ReportError(e, nameof(DataCache), $"LoadCache: Fout bij initialiseren DataCache:{e?.Message}");
            } finally
            {
                if (Data == null)
                {
                    Data = new Data();
                }

                // Only this list is repaired; other lists read from the file may still be null,
                // which the ?. in the cleanup methods allows for.
                if (Data.PersoonlijkeGegevens == null)
                {
                    Data.PersoonlijkeGegevens = new System.Collections.Generic.List<PersoonlijkeGegevens>();
                }
            }
        }

        /// <summary>
        /// Both boundaries are inclusive: an afspraak ending exactly at cleanBeforeDate, or
        /// starting exactly at cleanAfterDate, is removed.
        /// </summary>
        public void HouseKeeping(DateTime cleanBeforeDate, DateTime cleanAfterDate)
        {
            if (Data != null)
            {
                RemoveAfspraken(cleanBeforeDate, cleanAfterDate);
                RemoveBerichten(cleanBeforeDate);
            }
        }

        private void RemoveAfspraken(DateTime cleanBeforeDate, DateTime cleanAfterDate)
        {
            Data.Afspraken?.RemoveAll((a) => a.Einde <= cleanBeforeDate);
            Data.Afspraken?.RemoveAll((a) => a.Begin >= cleanAfterDate);
        }

        private void RemoveBerichten(DateTime cleanBeforeDate)
        {
            // Old berichten stay in the list and only lose their Inhoud. Each entry must be
            // non-null, because b.Begin is read directly.
            var berichten = Data.Berichten?.Where((b) => b.Begin <= cleanBeforeDate).ToList();
            if (berichten != null)
            {
                foreach (var bericht in berichten)
                {
                    bericht.Inhoud = string.Empty;
                }
            }
        }

        private static string DataCacheFileName(Guid userAccountId)
        {
            return CreateJsonFileNameFromGuid(userAccountId);
        }

        private static string CreateJsonFileNameFromGuid(Guid guid)
        {
            return guid + ".json";
        }
    }
}
