/*
 * Contract for HTTP requests that return their results as IObservable<T>. Most calls take a base
 * URL and a relative URL, a token function and an optional retry callback, and POST and PUT also
 * take a data object. One form-encoded POST overload takes an absolute Uri instead.
 */
namespace Magister.Api.Interface
{
    using global::System;
    using global::System.Net.Http;
    using global::System.Reactive.Linq;
    using global::System.Threading.Tasks;

    public interface IRequestProvider 
    {
        /// <summary>
        /// Here the token function defaults to null; the string-based PostAsync, DeleteAsync and
        /// PutAsync require it.
        /// </summary>
        IObservable<T> GetAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken = null, Func<Task> onRetry = null) where T : class;
        IObservable<T> PostAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, Object data, Func<Task> onRetry = null) where T : class;
        /// <summary>
        /// Form-encoded overload: an absolute Uri, no retry callback and an optional token
        /// function.
        /// </summary>
        IObservable<T> PostAsync<T>(Uri uri, FormUrlEncodedContent content, Func<string> iam_AccessToken = null) where T : class;

        IObservable<T> DeleteAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, Func<Task> onRetry = null) where T : class;
        IObservable<T> PutAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, Object data, Func<Task> onRetry = null) where T : class;
    }
}
