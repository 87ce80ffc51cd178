/*
 * Sends typed JSON requests over a lazily created HttpClient. Each public verb builds a request
 * factory and hands it to SendAsync, which sends it and runs HandleHttpResponseMessage so that 401
 * and statuses from 400 up throw typed exceptions. SendAsync then deserializes the body into T
 * with the shared serializer settings. The same settings serialize outgoing Data payloads.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json;

namespace DravaRel.Utils.Http
{
    public class MHttpClient : IHttpClient, IDisposable
    {
        private readonly JsonSerializerSettings serializerSettings;
        /// <summary>
        /// Created on the first send, so constructing this class creates no HttpClient. Dispose
        /// checks IsValueCreated to avoid creating one just to dispose it.
        /// </summary>
        private readonly Lazy<HttpClient> client;

        public MHttpClient(IHttpClientFactory httpClientFactory, JsonSerializerSettings serializerSettings)
        {
            if (httpClientFactory == null)
            {
                throw new ArgumentNullException(nameof(httpClientFactory));
            }
            this.serializerSettings = serializerSettings ?? throw new ArgumentNullException(nameof(serializerSettings));
            // The factory is asked for a client without a base address.
            client = new Lazy<HttpClient>(() => httpClientFactory.CreateClient());
        }

        public Task<T> GetAsync<T>(string uri) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Get, uri));

        public Task<T> PostAsync<T>(string uri, HttpContent content) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = content });

        /// <summary>
        /// data may be an HttpContent, a JSON string or any object; ToJsonContent sorts these out.
        /// </summary>
        public Task<T> PostDataAsync<T>(string uri, object data) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = ToJsonContent(data, serializerSettings) });

        public Task<T> PutDataAsync<T>(string uri, object data) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Put, uri) { Content = ToJsonContent(data, serializerSettings) });

        /// <summary>
        /// PATCH is built from the method name rather than a preset HttpMethod.
        /// </summary>
        public Task<T> PatchDataAsync<T>(string uri, HttpContent content) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(new HttpMethod("PATCH"), uri) { Content = content });

        public Task<T> DeleteAsync<T>(string uri) where T : class
            => SendAsync<T>(() => new HttpRequestMessage(HttpMethod.Delete, uri));

        private async Task<T> SendAsync<T>(Func<HttpRequestMessage> createRequest) where T : class
        {
            // The delegate runs here, so each call sends a fresh request object.
            var response = await client.Value.SendAsync(createRequest()).ConfigureAwait(false);
            // Throws for 401 and any status from 400 up. It returns the same instance, so the
            // result is not kept.
            await response.HandleHttpResponseMessage().ConfigureAwait(false);
            // Disposes the response unless T is HttpResponseMessage; an empty body gives null.
            return await response.DeserializeHttpResponseMessage<T>(serializerSettings).ConfigureAwait(false);
        }

        /// <summary>
        /// HttpContent passes through untouched, and a string is taken as finished JSON, so it is
        /// not quoted again. Everything else is serialized with the settings. Example: the string
        /// {"a":1} is sent as is, whereas serializing it would wrap it in quotes. The result is
        /// UTF-8 with content type application/json.
        /// </summary>
        internal static HttpContent ToJsonContent(object data, JsonSerializerSettings settings)
        {
            if (data is HttpContent content)
            {
                return content;
            }
            var json = data is string s ? s : JsonConvert.SerializeObject(data, settings);
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        public void Dispose()
        {
            if (client.IsValueCreated)
            {
                client.Value.Dispose();
            }
        }
    }
}
