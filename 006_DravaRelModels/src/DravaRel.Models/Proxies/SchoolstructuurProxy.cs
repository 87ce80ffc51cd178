/*
 * Fetches a ZenApiList of Lesperiode for a URI supplied by the caller through an IAuthHttpClient.
 * A null client is rejected at construction, and the client's task is returned without being
 * awaited or changed.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Schoolstructuur;
using System;
using System.Threading.Tasks;
using DravaRel.Utils.Http.Interfaces;

namespace DravaRel.Models.Proxies
{
    public class SchoolstructuurProxy : ISchoolstructuurProxy
    {
        public SchoolstructuurProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        private readonly IAuthHttpClient http;

        public Task<ZenApiList<Lesperiode>> GetLesperioden(string uri)
        {
            return http.GetAsync<ZenApiList<Lesperiode>>(uri);
        }
    }
}
