/*
 * Holds one shared AfsprakenRefreshCache; InitRefreshCache replaces it, so later reads of the
 * property get the new object while references taken earlier keep the old one.
 */
using Magister.Api.Storage.RefreshCache;

namespace Magister.Api.Storage
{
    public static class Instance
    {
        private static AfsprakenRefreshCache afsprakenRefreshCache = new AfsprakenRefreshCache();

        public static void InitRefreshCache()
        {
            afsprakenRefreshCache = new AfsprakenRefreshCache();
        }

        public static AfsprakenRefreshCache AfsprakenRefreshCache
        {
            get
            {
                return afsprakenRefreshCache;
            }
        }
    }
}
