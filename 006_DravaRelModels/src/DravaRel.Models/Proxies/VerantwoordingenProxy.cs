/*
 * Deletes, creates and lists verantwoordingen, and lists their types and terugkommaatregelen, all
 * through one IAuthHttpClient with full uris from the caller. Creating an entry returns an id and
 * location read from the response headers, while deleting discards the response.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http.Interfaces;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public class VerantwoordingenProxy : IVerantwoordingenProxy
    {
        private readonly IAuthHttpClient http;

        public VerantwoordingenProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        public async Task DeleteVerantwoording(string uri)
        {
            // The response is awaited only so failures reach the caller; its contents are
            // discarded.
            _ = await this.http.DeleteAsync<HttpResponseMessage>(uri);
        }

        public async Task<(int Id, string Location)> PostVerantwoording(string uri, PostVerantwoording content)
        {
            // The content object is handed to PostDataAsync as is; only the headers of the reply
            // are used.
            var response = await this.http.PostDataAsync<HttpResponseMessage>(uri,content);
            return response.Headers.StripIdAndSelfLinkFromHeaders();
        }

        public Task<ZenApiList<Verantwoordingen>> Verantwoordingen(string uri) => this.http.GetAsync<ZenApiList<Verantwoordingen>>(uri);
        public Task<ZenApiList<TypeEntry>> VerantwoordingTypes(string uri) => this.http.GetAsync<ZenApiList<TypeEntry>>(uri);
        public Task<ZenApiList<Terugkommaatregel>> Terugkommaatregelen(string uri) => this.http.GetAsync<ZenApiList<Terugkommaatregel>>(uri);
    }
}
