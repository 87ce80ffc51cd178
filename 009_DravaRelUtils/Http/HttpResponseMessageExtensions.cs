/*
 * Turns HTTP responses into either the response itself or a typed exception, reads bodies back as
 * objects, bytes or text, and streams a body out as byte chunks for download. Status handling runs
 * before deserialization; MHttpClient calls them in that order. For downloads the pieces chain:
 * DownloadChunks emits chunks, WriteToFile stores them as they pass, and CalculateProgress turns a
 * stream of written counts into a fraction. The 401 check comes before the throwOnFailedStatusCode
 * check, so a 401 always throws.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Utils.Http.ServiceExceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Utils.Http
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Compared case-insensitively with the "Fouttype" field of a 403 body to choose the more
        /// specific forbidden exception.
        /// </summary>
        public const string OngeldigeSessieStatus = "OngeldigeSessieStatus";

        /// <summary>
        /// Reactive form of the method below. SelectMany flattens each returned Task, so a thrown
        /// exception becomes OnError on the resulting sequence.
        /// </summary>
        public static IObservable<HttpResponseMessage> HandleHttpResponseMessage(this IObservable<HttpResponseMessage> source,
            bool throwOnFailedStatusCode = true)
        {
            return source.SelectMany(response => response.HandleHttpResponseMessage(throwOnFailedStatusCode));
        }

        public static async Task<HttpResponseMessage> HandleHttpResponseMessage(this HttpResponseMessage response,
            bool throwOnFailedStatusCode = true)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // A 401 throws whatever throwOnFailedStatusCode says. The response is disposed first
            // because the caller never gets it back.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                throw new UnauthorizedException();
            }

            // On success, or on any status when throwing is off, the response comes back
            // undisposed, so the caller owns it. Example: a 404 with throwOnFailedStatusCode false
            // is returned as is.
            if (!throwOnFailedStatusCode || (int)response.StatusCode < 400)
            {
                return response;
            }

            // The body is read before throwing so the exception can carry it. Missing content
            // gives an empty string.
            var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            throw CreateServiceException(response, content);
        }

        /// <summary>
        /// Maps a failure status to an exception without throwing it. A 403 splits on the body via
        /// IsOngeldigeSessie, and a 404 puts the request URI in the message. Any other code gets
        /// "code reason", for example "500 Internal Server Error".
        /// </summary>
        public static Exception CreateServiceException(HttpResponseMessage response, string content)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return new UnauthorizedException();
                case HttpStatusCode.Forbidden:
                    return IsOngeldigeSessie(content)
                        ? new NoAccessToMagisterException(response, content)
                        : new ForbiddenException(response, content);
                case HttpStatusCode.NotFound:
                    return new ServiceNotFoundException($"{response.RequestMessage?.RequestUri} niet gevonden");
                case HttpStatusCode.Conflict:
                    return new ConflictException(response, content);
                default:
                    return new ServiceException($"{(int)response.StatusCode} {response.ReasonPhrase}", response, content);
            }
        }

        /// <summary>
        /// True only when the body parses as a JSON object whose Fouttype field, matched by name
        /// ignoring case, equals the constant ignoring case. A blank body gives false. So do an
        /// array or primitive (the cast yields null), a missing field, or a parse error.
        /// </summary>
        private static bool IsOngeldigeSessie(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return false;
            }

            try
            {
                var token = JToken.Parse(content) as JObject;
                var fouttype = token?.GetValue("Fouttype", StringComparison.OrdinalIgnoreCase)?.ToString();
                return string.Equals(fouttype, OngeldigeSessieStatus, StringComparison.OrdinalIgnoreCase);
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// When T is HttpResponseMessage, the response itself comes back undisposed; every other
        /// path disposes it through the using block. byte[] and string get the raw body, and a
        /// blank body gives default(T). Anything else goes through Json.NET with the given settings
        /// or fresh defaults.
        /// </summary>
        public static async Task<T> DeserializeHttpResponseMessage<T>(this HttpResponseMessage response,
            JsonSerializerSettings settings = null)
        {
            if (typeof(T) == typeof(HttpResponseMessage))
            {
                return (T)(object)response;
            }

            using (response)
            {
                if (response.Content == null)
                {
                    return default(T);
                }

                if (typeof(T) == typeof(byte[]))
                {
                    return (T)(object)await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)content;
                }

                if (string.IsNullOrWhiteSpace(content))
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(content, settings ?? new JsonSerializerSettings());
            }
        }

        /// <summary>
        /// A cold sequence: the body stream is opened on subscription, on the given scheduler or
        /// the task pool, and each read becomes one OnNext. Unsubscribing cancels the token passed
        /// to ReadAsync. The response is disposed when reading ends.
        /// </summary>
        public static IObservable<byte[]> DownloadChunks(this HttpResponseMessage response, int bufferSize, IScheduler scheduler)
        {
            return Observable.Create<byte[]>(async (observer, cancellationToken) =>
            {
                using (response)
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var buffer = new byte[bufferSize];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        // Copied out because the buffer is reused by the next read, and only the
                        // first read bytes are valid. Example: bufferSize 8192 with a final read
                        // of 3000 emits a 3000-byte array.
                        var chunk = new byte[read];
                        Array.Copy(buffer, chunk, read);
                        observer.OnNext(chunk);
                    }
                }
                observer.OnCompleted();
            }).SubscribeOn(scheduler ?? TaskPoolScheduler.Default);
        }

        /// <summary>
        /// Opens the target stream per subscription, writes each chunk as it passes and flushes on
        /// completion. Observable.Using disposes the stream when the sequence ends or is
        /// unsubscribed. Chunks pass downstream unchanged.
        /// </summary>
        public static IObservable<byte[]> WriteToFile(this IObservable<byte[]> source, Func<Stream> openStream)
        {
            return Observable.Using(openStream, stream => source
                .Do(chunk => stream.Write(chunk, 0, chunk.Length), () => stream.Flush()));
        }

        /// <summary>
        /// Sums counts onto alreadyDownloaded and divides by total, capped at 1; a total of zero or
        /// less reports 1. A final 1 is appended when the source completes, and
        /// DistinctUntilChanged drops it if 1 was already reached. Example: already 100, total
        /// 1000, inputs 400 and 500 give 0.5 and then 1.0.
        /// </summary>
        public static IObservable<double> CalculateProgress(this IObservable<int> source, int alreadyDownloaded, long total)
        {
            return source
                .Scan((long)alreadyDownloaded, (downloaded, written) => downloaded + written)
                .Select(downloaded => total <= 0 ? 1d : Math.Min(1d, (double)downloaded / total))
                .Concat(Observable.Return(1d))
                .DistinctUntilChanged();
        }
    }
}
