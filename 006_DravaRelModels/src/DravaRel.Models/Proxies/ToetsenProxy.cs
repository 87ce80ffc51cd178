/*
 * Reads and writes tests, their links to grade columns, participants, periods, columns, resits and
 * grades through one injected IAuthHttpClient, with each endpoint given in full by the caller. The
 * test list is gathered in two paged passes, one for completed and one for uncompleted tests, so
 * callers get both groups in a single list. Writes build small JSON bodies from chosen properties
 * rather than sending whole entities. Creating a test or resit returns an id and location taken
 * from the response headers.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public class ToetsenProxy : IToetsenProxy
    {
        /// <summary>
        /// Page size for each request in the paged test fetch.
        /// </summary>
        internal const int PAGESIZE = 50;

        private readonly IAuthHttpClient http;

        public ToetsenProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        /// <summary>
        /// Runs the completed pass first and the uncompleted pass second, one after the other, and
        /// joins them in that order.
        /// </summary>
        public async Task<ZenApiList<Toets>> GetToetsen(string uri)
        {
            var afgerond = await this.GetToetsen(uri, true);
            var nietAfgerond = await this.GetToetsen(uri, false);
            var allToetsen = afgerond.Items.Concat(nietAfgerond.Items).ToList();
            return new ZenApiList<Toets>(allToetsen);
        }

        /// <summary>
        /// The uri must already carry a query string, because status, top and skip are appended
        /// with '&amp;'.
        /// </summary>
        private async Task<ZenApiList<Toets>> GetToetsen(string uri, bool isAfgerond)
        {
            var afgerond = isAfgerond ? "Afgerond" : "NietAfgerond";
            // TotalCount starts at int.MaxValue so the loop runs at least once, before the server
            // has reported the real total.
            var toetsen = new ZenApiList<Toets> { TotalCount = int.MaxValue };
            while (toetsen.Items.Count < toetsen.TotalCount)
            {
                // Skip equals the items gathered so far; with a server total of 120, requests use
                // skip 0, 50 and 100, and the loop stops once 120 items are held.
                var skip = toetsen.Items.Count;
                var part = await this.http.GetAsync<ZenApiList<Toets>>($"{uri}&status={afgerond}&top={PAGESIZE}&skip={skip}");
                // TotalCount is refreshed from every page, so the server's latest total decides
                // when the loop ends.
                toetsen = new ZenApiList<Toets> { Items = toetsen.Items.Concat(part.Items).ToList(), TotalCount = part.TotalCount };
            }

            // Only the completed pass sets the flag; uncompleted tests keep whatever value
            // deserialization gave them.
            if (isAfgerond) toetsen.Items.ForEach(a => a.IsAfgerond = true);
            return toetsen;
        }
        
        public Task<Toets> GetToetsAsync(string uri) => this.http.GetAsync<Toets>(uri);

        public Task<ZenApiList<Koppeling>> GetKoppelingen(string uri) => this.http.GetAsync<ZenApiList<Koppeling>>(uri);

        public Task<ZenApiList<ToetsDeelnemer>> GetDeelnemers(string uri) => this.http.GetAsync<ZenApiList<ToetsDeelnemer>>(uri);

        public Task<ZenApiList<GerelateerdeToetsDeelnemer>> GetGerelateerdeDeelnemers(string uri) => this.http.GetAsync<ZenApiList<GerelateerdeToetsDeelnemer>>(uri);

        public Task<ZenApiList<Periode>> GetPerioden(string uri) => this.http.GetAsync<ZenApiList<Periode>>(uri);
        
        public Task<ZenApiList<Kolom>> GetKolommen(string uri) => this.http.GetAsync<ZenApiList<Kolom>>(uri);
        
        public Task<ZenApiList<GerelateerdeToets>> GetHerkansingen(string uri) => this.http.GetAsync<ZenApiList<GerelateerdeToets>>(uri);

        /// <summary>
        /// Links whose Kolom is null are left out, so the body can hold fewer entries than the list
        /// passed in; each entry sends only the link id and its column id.
        /// </summary>
        public Task UpdateKoppelingen(string uri, List<Koppeling> koppelingen)
        {
            var items = new List<JObject>(koppelingen.Count);
            foreach (var koppeling in koppelingen.Where(k => k.Kolom != null))
            {
                items.Add(JObject.FromObject(new
                {
                    id = koppeling.Id,
                    kolomId = koppeling.Kolom.Id,
                }));
            }

            var array = JArray.FromObject(items);
            var json = array.ToString();
            
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            return this.http.PutAsync(uri, content, true);
        }

        /// <summary>
        /// Only the completed and published flags are sent; other test fields are not part of the
        /// body.
        /// </summary>
        public Task PutToets(string uri, Toets toets)
        {
            var obj = JObject.FromObject(new
            {
                isAfgerond = toets.IsAfgerond,
                isGepubliceerd = toets.IsGepubliceerd,
            });

            var json = obj.ToString();
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            return this.http.PutAsync(uri, content, true);
        }

        public Task DeleteToets(string uri, Toets toets)
        {
            return this.http.DeleteAsync(uri, true);
        }

        /// <summary>
        /// Private response shape that adds the recalculated grades returned alongside the saved
        /// grade.
        /// </summary>
        private class CijferResponse : Cijfer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private List<Cijfer> berekendeCijfers;

            [JsonProperty]
            public List<Cijfer> BerekendeCijfers
            {
                get => this.berekendeCijfers;
                set
                {
                    // The change notification fires only when the new list differs by
                    // object.Equals from the current one.
                    if (object.Equals(this.BerekendeCijfers, value)) return;
                    this.berekendeCijfers = value;
                    this.OnPropertyChanged(nameof(BerekendeCijfers));
                }
            }
        }

        /// <summary>
        /// The exemption flag is sent under both vrijstelling and isVrijstelling with the same
        /// value.
        /// </summary>
        public async Task<(Cijfer, IList<Cijfer>)> PutBeoordeling(string uri, Resultaat resultaat)
        {
            var content = JObject.FromObject(new
            {
                waarde = resultaat.Waarde,
                moetInhalen = resultaat.MoetInhalen,
                vrijstelling = resultaat.IsVrijstelling,
                isVrijstelling = resultaat.IsVrijstelling,
                teltMee = resultaat.TeltMee,
            });

            var response = await this.http.PutDataAsync<CijferResponse>(uri, content).ConfigureAwait(false);
            // If the response is null, both parts of the returned tuple are null.
            return (response, response?.BerekendeCijfers);
        }

        public async Task<(int Id, string Location)> PostToets(string uri, Toets toets)
        {
            var content = JObject.FromObject(new
            {
                afnameOp = toets.AfnameOp.Date,
                type = toets.Type,
                titel = toets.Titel,
            }).ToString();

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await this.http.PostAsync(uri, httpContent, true);
            return response.Headers.StripIdAndSelfLinkFromHeaders();
        }

        public Task UpdateLes(string uri, int lesId)
        {
            var content = JObject.FromObject(new
            {
                id = lesId
            }).ToString();

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            return this.http.PostAsync(uri, httpContent, true);
        }

        public async Task<(int Id, string Location)> PostHerkansing(string uri, DateTime afnameOp)
        {
            var content = JObject.FromObject(new
            {
                AfnameOp = afnameOp.Date.ToUniversalTime()
            }).ToString();

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await this.http.PostAsync(uri, httpContent, true).ConfigureAwait(false);
            return response.Headers.StripIdAndSelfLinkFromHeaders();
        }
    }
}
