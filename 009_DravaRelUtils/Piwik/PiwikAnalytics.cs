/*
 * Records page and event hits as query strings in a persisted queue and sends them to the tracking
 * endpoint as HTTP GETs. Each track call builds a hit from fixed fields, the current custom
 * dimensions and optional properties, appends it to the stored queue and starts a dispatch without
 * waiting. padlock guards the dimensions, the Random and every read-modify-write of the stored
 * queue. dispatchLock lets only one dispatch send at a time. Sent hits are then cut from the front
 * of the stored queue, so unsent ones survive restarts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DravaRel.Utils.Http;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json;

namespace DravaRel.Utils.Piwik
{
    public interface IPiwikAnalytics
    {
        string VisitorId { get; }

        void SetCustomDimension(int id, string value);

        void TrackPage(string title, string path, IDictionary<string, string> properties = null);

        void TrackEvent(string category, string action, IDictionary<string, string> properties = null);

        Task DispatchAsync();
    }

    public class PiwikAnalytics : IPiwikAnalytics, IDisposable
    {
        internal const string VisitorIdKey = "piwik_visitor_id";
        internal const string QueueKey = "piwik_queue";
        /// <summary>
        /// Queue cap: beyond it the oldest entries are dropped.
        /// </summary>
        private const int MaxQueueLength = 500;
        private const string AppUrlBase = "http://app/";

        private readonly IPiwikOptions options;
        private readonly IPiwikStorage storage;
        private readonly HttpClient httpClient;
        private readonly Random random = new Random();
        private readonly Dictionary<int, string> dimensions = new Dictionary<int, string>();
        private readonly object padlock = new object();
        private readonly SemaphoreSlim dispatchLock = new SemaphoreSlim(1, 1);

        public PiwikAnalytics(IPiwikOptions options, IPiwikStorage storage, IHttpMessageHandler httpMessageHandler)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            if (httpMessageHandler == null)
            {
                throw new ArgumentNullException(nameof(httpMessageHandler));
            }

            // disposeHandler false leaves the wrapped handler alive when this client is disposed.
            // Requests time out after 20 seconds.
            httpClient = new HttpClient(httpMessageHandler.AsHttpMessageHandler(), disposeHandler: false)
            {
                Timeout = TimeSpan.FromSeconds(20)
            };

            // The visitor id is read back from storage, so it stays the same across runs.
            // Otherwise the first 16 hex digits of a new GUID are stored.
            VisitorId = storage.Get<string>(VisitorIdKey, null);
            if (string.IsNullOrEmpty(VisitorId))
            {
                VisitorId = Guid.NewGuid().ToString("N").Substring(0, 16);
                storage.Put(VisitorIdKey, VisitorId);
            }
        }

        public string VisitorId { get; }

        public Uri TrackingEndpoint
        {
            get
            {
                var url = options.Url ?? string.Empty;
                if (!url.Contains("://"))
                {
                    url = "https://" + url;
                }
                return new Uri(new Uri(url.TrimEnd('/') + "/"), "ppms.php");
            }
        }

        public void SetCustomDimension(int id, string value)
        {
            lock (padlock)
            {
                // An empty value removes the dimension, so later hits omit it.
                if (string.IsNullOrEmpty(value))
                {
                    dimensions.Remove(id);
                }
                else
                {
                    dimensions[id] = value;
                }
            }
        }

        public void TrackPage(string title, string path, IDictionary<string, string> properties = null)
        {
            var hit = CreateHit(properties);
            hit["action_name"] = title ?? string.Empty;
            // A leading slash is trimmed so the path joins the base with a single slash.
            hit["url"] = AppUrlBase + (path ?? string.Empty).TrimStart('/');
            Enqueue(hit);
        }

        public void TrackEvent(string category, string action, IDictionary<string, string> properties = null)
        {
            var hit = CreateHit(properties);
            hit["e_c"] = category ?? string.Empty;
            hit["e_a"] = action ?? string.Empty;
            // All events share one fixed url under the app base.
            hit["url"] = AppUrlBase + "event";
            Enqueue(hit);
        }

        public async Task DispatchAsync()
        {
            // When tracking is off or unconfigured, this returns early. Enqueue still stores hits,
            // so they wait in the queue, up to the cap.
            if (!options.CallExternalUrl || string.IsNullOrWhiteSpace(options.Url))
            {
                return;
            }

            // A second dispatch waits for the first instead of sending the same entries again.
            await dispatchLock.WaitAsync().ConfigureAwait(false);
            try
            {
                List<string> queue;
                lock (padlock)
                {
                    // A snapshot; the lock is not held during the network calls.
                    queue = LoadQueue();
                }

                var sent = 0;
                foreach (var query in queue)
                {
                    try
                    {
                        using (var response = await httpClient.GetAsync(TrackingEndpoint + "?" + query).ConfigureAwait(false))
                        {
                            // A 5xx stops the run so this hit is retried later. Any other failing
                            // status counts as sent and the hit is dropped.
                            if (!response.IsSuccessStatusCode && (int)response.StatusCode >= 500)
                            {
                                break;
                            }
                        }
                    }
                    catch (HttpRequestException)
                    {
                        // A network error stops the run, keeping this hit and all later ones.
                        break;
                    }
                    catch (TaskCanceledException)
                    {
                        // HttpClient reports its timeout as TaskCanceledException, so a timeout
                        // also stops the run.
                        break;
                    }
                    sent++;
                }

                lock (padlock)
                {
                    // Reloaded because Enqueue may have appended entries during sending. Skipping
                    // only the sent count keeps them. Example: 3 queued, 2 sent and 1 added
                    // meanwhile leave 2.
                    var current = LoadQueue();
                    storage.Put(QueueKey, JsonConvert.SerializeObject(current.Skip(sent).ToList()));
                }
            }
            finally
            {
                dispatchLock.Release();
            }
        }

        private Dictionary<string, string> CreateHit(IDictionary<string, string> properties)
        {
            // Time fields use UTC.
            var now = DateTime.UtcNow;
            var hit = new Dictionary<string, string>
            {
                ["idsite"] = options.SiteId ?? string.Empty,
                ["rec"] = "1",
                ["apiv"] = "1",
                ["_id"] = VisitorId,
                ["cid"] = VisitorId,
                ["h"] = now.Hour.ToString(CultureInfo.InvariantCulture),
                ["m"] = now.Minute.ToString(CultureInfo.InvariantCulture),
                ["s"] = now.Second.ToString(CultureInfo.InvariantCulture),
                ["cdt"] = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            };

            lock (padlock)
            {
                // Random is not thread-safe, so Next is called under the lock, together with the
                // dimension read.
                hit["rand"] = random.Next().ToString(CultureInfo.InvariantCulture);
                foreach (var dimension in dimensions)
                {
                    // Example: dimension id 2 is sent under the key "dimension2".
                    hit["dimension" + dimension.Key.ToString(CultureInfo.InvariantCulture)] = dimension.Value;
                }
            }

            if (properties != null && properties.Count > 0)
            {
                var index = 1;
                // Properties are numbered from 1 in enumeration order and serialized as a JSON
                // object of [key, value] pairs. Example: {a: x} becomes {"1":["a","x"]}.
                var cvar = properties.ToDictionary(_ => (index++).ToString(CultureInfo.InvariantCulture),
                    p => new[] { p.Key, p.Value ?? string.Empty });
                hit["cvar"] = JsonConvert.SerializeObject(cvar);
            }

            return hit;
        }

        private void Enqueue(Dictionary<string, string> hit)
        {
            // Keys and values are percent-escaped, so the stored string can be placed after "?"
            // unchanged.
            var query = string.Join("&", hit.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            lock (padlock)
            {
                var queue = LoadQueue();
                queue.Add(query);
                if (queue.Count > MaxQueueLength)
                {
                    // Example: 501 entries remove the first one.
                    queue.RemoveRange(0, queue.Count - MaxQueueLength);
                }
                storage.Put(QueueKey, JsonConvert.SerializeObject(queue));
            }

            // Fire-and-forget. Reading t.Exception in the fault-only continuation keeps a failed
            // dispatch from surfacing as an unobserved task exception.
            DispatchAsync().ContinueWith(t => { var _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Every shown caller holds padlock. Missing, empty or malformed stored JSON yields an
        /// empty list, so an unreadable queue is replaced on the next write.
        /// </summary>
        private List<string> LoadQueue()
        {
            var json = storage.Get<string>(QueueKey, null);
            if (string.IsNullOrEmpty(json))
            {
                return new List<string>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            }
            catch (JsonException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Disposes only the HttpClient; the handler survives because of disposeHandler false.
        /// </summary>
        public void Dispose() => httpClient.Dispose();
    }
}
