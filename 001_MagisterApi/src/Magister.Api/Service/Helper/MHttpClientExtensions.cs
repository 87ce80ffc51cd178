/*
 * Turns raw HttpClient responses into typed results or typed exceptions inside Rx pipelines.
 * HandleHttpCall chains the steps in order: transport failures are mapped to
 * ServiceNotConnectedException, each response is checked for a 400+ status and then deserialized
 * with the shared settings, and an optional one-time retry runs when the chosen exception type
 * appears. IgnoreRequestExceptions is a separate opt-in that turns common service failures into a
 * default value.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Exceptions;
using Magister.Api.Interface;
using Magister.Api.Service.Base;
using Magister.Api.Service.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DravaRel.Utils.Http.ServiceExceptions;

namespace Magister.Api.Service.Helper
{
    public static class MHttpClientExtensions
    {
        /// <summary>
        /// Drops null members, and lets enums be read and written by name through
        /// StringEnumConverter. These settings are applied when deserializing responses.
        /// </summary>
        static readonly JsonSerializerSettings API_SERIALIZER_SETTINGS = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new System.Collections.Generic.List<JsonConverter> {
                new StringEnumConverter()
            }
        };
        /// <summary>
        /// Serializes with JsonConvert's default settings, not the settings above, so null members
        /// are written out. The Content-Type header is set to application/json.
        /// </summary>
        public static StringContent ToStringContent(this object data, HttpMethod httpMethod)
        {
            return new StringContent(JsonConvert.SerializeObject(data))
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };
        }

        /// <summary>
        /// Order matters. Network errors are mapped before SelectMany, so RetryOn can match
        /// ServiceNotConnectedException. RetryOn wraps the whole chain, so status exceptions also
        /// trigger it: e.g. with TOnRetry = OngeldigeSessieException, a 401 awaits onRetry and then
        /// re-subscribes once.
        /// </summary>
        public static IObservable<T> HandleHttpCall<T, TOnRetry>(this IObservable<HttpResponseMessage> source,
            Func<Task> onRetry = null,
            bool throwOnFailedStatusCode = true)
            where T : class
            where TOnRetry : Exception
        {
            return source
                .RethrowPlatformSpecificNoInternetException()
                .SelectMany(resp => HandleHttpResponseMessage<T>(resp, throwOnFailedStatusCode))
                .RetryOn<T, TOnRetry>(onRetry);
        }

        /// <summary>
        /// Reads the body before checking the status, so the error text can go into the exception.
        /// A 400+ status throws only when throwOnFailedStatusCode is true; otherwise an error body
        /// goes through the same handling as a successful one.
        /// </summary>
        public static async Task<T> HandleHttpResponseMessage<T>(HttpResponseMessage response, bool throwOnFailedStatusCode) where T : class
        {
            var contentString = await response.Content.ReadAsStringAsync();

            if ((int)response.StatusCode >= 400 && throwOnFailedStatusCode)
            {
                throw CreateStatusCode400PlusException(response.StatusCode, contentString, response);
            }

            // With T = HttpResponseMessage the response itself is returned, e.g. so headers such
            // as Location can be read. With T = IgnoreResponseContent, its Empty instance is
            // returned and deserialization is skipped.
            if (typeof(T) == typeof(HttpResponseMessage))
            {
                return response as T;
            }

            if (typeof(T) == typeof(IgnoreResponseContent))
            {
                return IgnoreResponseContent.Empty as T;
            }

            return JsonConvert.DeserializeObject<T>(contentString, API_SERIALIZER_SETTINGS);
        }


        /// <summary>
        /// 401 gives OngeldigeSessieException, 403 depends on the body, and 404 gives
        /// ServiceNotFoundException. Any other code, say 400 or 500, gives a ServiceException that
        /// carries the response and the body.
        /// </summary>
        public static Exception CreateStatusCode400PlusException(HttpStatusCode statusCode, string content, HttpResponseMessage responseMessage)
        {
            switch (statusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return new OngeldigeSessieException();

                case HttpStatusCode.Forbidden: // additional checking of the result content needed, since a forbidden return, does not always mean 'invalid session'.
                    var result = GetForbiddenResultDto(content);

                    // A 403 whose body reports HasOngeldigeSessieStatus becomes
                    // GeenToegangMagisterException. Any other 403 becomes
                    // OnvoldoendePrivilegeException, with the request URI in its message.
                    if (result.HasOngeldigeSessieStatus)
                    {
                        return new GeenToegangMagisterException();
                    }

                    return new OnvoldoendePrivilegeException($"Forbidden {responseMessage?.RequestMessage?.RequestUri}");

                case HttpStatusCode.NotFound:
                    return new ServiceNotFoundException();

                default:
                    return new ServiceException("", responseMessage, content);

            }
        }

        /// <summary>
        /// Catches every error from the source and rethrows the mapped result, so exceptions that
        /// are not network errors pass through unchanged.
        /// </summary>
        public static IObservable<HttpResponseMessage> RethrowPlatformSpecificNoInternetException(this IObservable<HttpResponseMessage> source)
        {
            return source.Catch<HttpResponseMessage, Exception>(ex => Observable.Throw<HttpResponseMessage>(RethrowPlatformSpecificNoInternetException(ex)));
        }

        /// <summary>
        /// xamarin pcl uses a HttpClient with java as the inner implementation, this handler throws an exception with type: javax.net.ssl.SSLException
        /// Source: https://developer.xamarin.com/api/type/javax.net.ssl.SSLException/
        /// 
        /// Other methods for checking internet are verifying/possible not working on every platform:
        /// https://msdn.microsoft.com/en-us/library/system.net.networkinformation.networkinterface.getisnetworkavailable(v=vs.110).aspx
        /// http://stackoverflow.com/questions/5283233/detect-internet-connectivity-on-wp7-without-asynchronous-coding
        /// http://stackoverflow.com/questions/21116593/android-internet-connection-detection-with-mono-for-android
        /// </summary>
        /// <param name="ex"></param>
        private static Exception RethrowPlatformSpecificNoInternetException(Exception ex)
        {
            var exceptionTypeName = ex.GetType().FullName;
            var compareMethod = StringComparison.InvariantCultureIgnoreCase;
            // Treated as no connection: an exception type name starting with "java" in any case, a
            // WebException, a TaskCanceledException, or an HttpRequestException whose lowercased
            // message contains the send-failure text.
            if (exceptionTypeName.StartsWith("java", compareMethod)
                || ex is WebException
                || ex is TaskCanceledException
                || (ex is HttpRequestException && ex.Message.ToLower().Contains("an error occurred while sending the request"))) // Xamarin.iOS error Handling
            {
                return new ServiceNotConnectedException(ex);
            }

            return ex;
        }

        /// <summary>
        /// Ignore request errors, these mostly are not user or developer errors.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IObservable<TSource> IgnoreRequestExceptions<TSource>(this IObservable<TSource> source)
        {
            // Each of the four listed exception types ends the sequence with a single
            // default(TSource) value, which is null for reference types. Other exception types
            // still propagate.
            return source
                .Catch<TSource, ServiceException>(_ => Observable.Return<TSource>(default(TSource)))
                .Catch<TSource, ServiceNotFoundException>(_ => Observable.Return<TSource>(default(TSource)))
                .Catch<TSource, ServiceNotConnectedException>(_ => Observable.Return<TSource>(default(TSource)))
                .Catch<TSource, OnvoldoendePrivilegeException>(_ => Observable.Return<TSource>(default(TSource)));
        }

        /// <summary>
        /// Without onRetry the source is returned unchanged. Otherwise a TException awaits onRetry
        /// and then re-subscribes to the source with Retry(1), which subscribes once only. A second
        /// failure therefore propagates and cannot loop, and other exception types pass straight
        /// through.
        /// </summary>
        public static IObservable<TSource> RetryOn<TSource, TException>(this IObservable<TSource> source, Func<Task> onRetry = null) where TException : Exception
        {
            if (onRetry != null)
            {
                return source.Catch<TSource, TException>(_ =>
                {
                    return Observable.FromAsync(onRetry).SelectMany(e =>
                    {
                        return source.Retry(1);
                    });
                });
            }

            return source;
        }

        /// <summary>
        /// Never throws: null content, JSON null and invalid JSON all yield a new
        /// ForbiddenResultDto.
        /// </summary>
        public static ForbiddenResultDto GetForbiddenResultDto(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<ForbiddenResultDto>(content) ?? new ForbiddenResultDto();
            }
            catch (Exception)
            {
                return new ForbiddenResultDto();
            }
        }
    }
}
