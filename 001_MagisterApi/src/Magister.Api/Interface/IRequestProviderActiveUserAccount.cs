/*
 * Relative-URL counterpart of IRequestProvider: callers pass no base URL, token function or retry
 * callback, so the implementation must supply them.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Storage;
    using global::System;
    using global::System.Reactive.Linq;
    using global::System.Threading.Tasks;

    public interface IRequestProviderActiveUserAccount
    {
        IObservable<T> GetAsync<T>(string relativeUrl) where T : class;
        /// <summary>
        /// Has the same parameters and return type as GetAsync.
        /// </summary>
        IObservable<T> GetAsyncNoAutoRedirecting<T>(string relativeUrl) where T : class;
        /// <summary>
        /// PostAsync and PutAsync take a data object as the request payload.
        /// </summary>
        IObservable<T> PostAsync<T>(string relativeUrl, Object data) where T : class;
        IObservable<T> DeleteAsync<T>(string relativeUrl) where T : class;
        IObservable<T> PutAsync<T>(string relativeUrl, Object data) where T : class; 
    }
}
