/*
 * Wraps an IAuthHttpClient to read, change, send and delete Bericht records, along with their
 * mappen, bijlagen, thumbnails and signatures. Reads are deserialized straight into entity types.
 * Writes first build anonymous objects and serialize them to JSON or multipart content, so only
 * the fields named there reach the server. MoveBericht always targets a fixed path, and
 * DeleteBericht targets the Bericht's Links.Self; the other methods take the URI from the caller.
 * Bijlage downloads are returned as an observable that sends a ranged request only when
 * subscribed.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Reactive.Linq;
using DravaRel.Utils.Http;
using Xamarin.Essentials;
using System.Collections.Generic;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Contacten;
using ReactiveUI;

namespace DravaRel.Models.Proxies
{
    public class BerichtenProxy : IBerichtenProxy
    {
        public BerichtenProxy(IAuthHttpClient http)
        {
            // A null client is rejected here, so every method can use the field without checking
            // it.
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        private readonly IAuthHttpClient http;

        public Task<Bericht> GetBericht(string uri)
        {
            return http.GetAsync<Bericht>(uri);
        }

        public async Task<ZenApiList<BerichtBase>> GetBerichten(string uri)
        {
            var list = await http.GetAsync<ZenApiList<BerichtBase>>(uri);
            // The requested URI is written into Links.Self so the list keeps track of where it
            // came from. Both the response and its Links must be non-null, or this line throws.
            list.Links.Self = uri;
            return list;
        }

        public Task<ZenApiList<Map>> GetMappen(string uri)
        {
            return http.GetAsync<ZenApiList<Map>>(uri);
        }

        public Task PutBericht(string uri, Bericht bericht)
        {
            // Only IsGelezen and MapId are sent, so other changes made to the Bericht are not
            // written by this call.
            var payloadData = new
            {
                IsGelezen = bericht.IsGelezen,
                MapId = bericht.MapId
            };
            string payload = JObject.FromObject(payloadData).ToString();
            var contentPayload = new StringContent(payload, Encoding.UTF8, "application/json");
            return http.PutAsync(uri, contentPayload, true);
        }

        public Task MoveBericht(Bericht bericht, int mapId)
        {
            // For Id 12 and mapId 5, the body becomes
            // {"Berichten":[{"BerichtId":12,"patch":[{"op":"replace","path":"/MapId","value":5}]}]}.
            // The target URI is fixed and is not taken from the Bericht's links.
            var data = new
            {
                op = "replace",
                path = "/MapId",
                value = mapId
            };
            var payloadData = new
            {
                Berichten = new[]
                {
                    new {
                        BerichtId = bericht.Id,
                        patch = new[]
                        {
                            data
                        }
                    }
                }
            };

            var content = new StringContent(JsonConvert.SerializeObject(payloadData), Encoding.UTF8, "application/json");
            return http.PatchDataAsync<HttpResponseMessage>("/api/berichten/berichten", content);
        }

        public Task DeleteBericht(Bericht bericht)
        {
            // The target is the Bericht's own Links.Self, so the Bericht must have been loaded
            // with its links.
            return http.DeleteAsync(bericht.Links.Self, true);
        }

        public Task PostBericht(string uri, Bericht bericht)
        {
            // Each ontvanger becomes {Id, Type} with the enum name lowercased, so a member named
            // Abc is sent as "abc". The Select only runs when JObject.FromObject serializes it.
            // Ordening is always "standaard".
            var payloadData = new
            {
                Inhoud = bericht.Inhoud,
                Onderwerp=bericht.Onderwerp,
                Geadresseerden = bericht.OntvangersInternal.Select(o => new {Id= o.Id, Type= o.Type.ToString().ToLower()}),
                Bijlagen=bericht.Bestanden,
                Ordening = "standaard"
            };

            string payload = JObject.FromObject(payloadData).ToString();
            var contentPayload = new StringContent(payload, Encoding.UTF8, "application/json");
            return http.PostAsync(uri, contentPayload, true);
        }

        public async Task<ZenApiList<Bijlage>> GetBijlagen(string uri)
        {
            var list = await http.GetAsync<ZenApiList<Bijlage>>(uri).ConfigureAwait(false);
            list.Links.Self = uri;
            return list;
        }

        public async Task<byte[]> GetThumb(string uri)
        {
            return await http.GetAsync<byte[]>(uri).ConfigureAwait(false);
        }

        public IObservable<byte[]> DownloadBijlage(string sourceUri, long from)
        {
            var bufferSize = 4096;
            var request = new HttpRequestMessage(HttpMethod.Get, sourceUri);
            // The range is open-ended and starts at from; for example, from 8192 gives
            // "bytes=8192-". This lets a download continue after the bytes already received.
            request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(from, null);
            // Nothing is sent until the observable is subscribed. ResponseHeadersRead completes
            // once the headers arrive, so the body can be split into 4096-byte chunks on the task
            // pool scheduler. Disposing the subscription cancels the token.
            return Observable
                .FromAsync(
                    token => http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token, true))
                .SelectMany(response => response.DownloadChunks(bufferSize, RxApp.TaskpoolScheduler));
           
        }

        public async Task<Handtekening> GetSignature(string uri)
        {
            return await http.GetAsync<Handtekening>(uri).ConfigureAwait(false);

        }

        public async Task<List<BestandResponse>> UploadBestand(string uri, FileResult bestand)
        {
            var content = new MultipartFormDataContent();
            // The file's stream goes into a single multipart part named "file" that carries the
            // picked file's name. The reply is read as a list of BestandResponse.
            content.Add(new StreamContent(await bestand.OpenReadAsync()), "file", bestand.FileName);
            return await http.PostAsync<List<BestandResponse>>(uri,content);
        }
    }
}
