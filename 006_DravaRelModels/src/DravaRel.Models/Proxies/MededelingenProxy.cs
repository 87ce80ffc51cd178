/*
 * Reads, marks and lists Mededeling records through an IAuthHttpClient. The public list method
 * hands off to a private loop that pages through the endpoint twenty items at a time with
 * gelezenStatus=Alle and merges the pages into one list. Marking a Mededeling writes only
 * IsGelezen to its Links.Self.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json.Linq;
using DravaRel.Models.Entities.Berichten;
using System.Text;
using System.Net.Http;

namespace DravaRel.Models.Proxies
{
    public class MededelingenProxy : IMededelingenProxy
    {
        public MededelingenProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        internal const int PAGESIZE = 20;

        private readonly IAuthHttpClient http;

        public async Task<ZenApiList<Mededeling>> GetMededelingen(string uri)
        {
            var mededelingen = await GetMededelingen(uri, GelezenStatus.Alle);
            return mededelingen;
        }

        public Task<Mededeling> GetMededeling(string uri)
        {
            return http.GetAsync<Mededeling>(uri);
        }

        public Task PutMededeling(Mededeling mededeling)
        {
            var payloadData = new
            {
                IsGelezen = mededeling.IsGelezen,
            };
            string payload = JObject.FromObject(payloadData).ToString();
            var contentPayload = new StringContent(payload, Encoding.UTF8, "application/json");
            return http.PutAsync(mededeling.Links.Self, contentPayload, true);
        }

        private async Task<ZenApiList<Mededeling>> GetMededelingen(string uri, GelezenStatus gelezenStatus)
        {
            // TotalCount starts at int.MaxValue so the loop runs at least once. The first page
            // replaces it with the server's count, and a count of 0 ends the loop with no items.
            var mededelingen = new ZenApiList<Mededeling>
            {
                TotalCount = int.MaxValue,
            };

            while (mededelingen.Items.Count < mededelingen.TotalCount)
            {
                // Skip equals the number of items gathered so far. With 45 items in total, the
                // requests use skip 0, 20 and 40, and the list grows to 20, 40 and then 45.
                var skip = mededelingen.Items.Count;
                var part = await http.GetAsync<ZenApiList<Mededeling>>(
                    $"{uri}?gelezenStatus={gelezenStatus}&top={PAGESIZE}&skip={skip}");

                // The merged list keeps only Items and TotalCount; other fields of the pages are
                // not copied.
                mededelingen = new ZenApiList<Mededeling>
                {
                    Items = mededelingen.Items.Concat(part.Items).ToList(),
                    TotalCount = part.TotalCount,
                };
            }
            return mededelingen;
        }
    }
}
