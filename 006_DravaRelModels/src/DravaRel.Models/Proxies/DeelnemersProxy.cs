/*
 * Fetches a ZenApiList of LeerlingDeelnemer for a URI supplied by the caller, through an
 * IAuthHttpClient that must be non-null at construction. The client's task is returned as is.
 */
using DravaRel.Models.Entities;
using System;
using System.Threading.Tasks;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Models.Entities.Agenda;

namespace DravaRel.Models.Proxies
{
    public class DeelnemersProxy : IDeelnemersProxy
    {
        private readonly IAuthHttpClient http;

        public DeelnemersProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public Task<ZenApiList<LeerlingDeelnemer>> Deelnemers(string uri)
        {
            return http.GetAsync<ZenApiList<LeerlingDeelnemer>>(uri);
        }
    }
}
