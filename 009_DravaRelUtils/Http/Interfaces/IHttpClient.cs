/*
 * Typed request contract: each method sends one verb to a URI and returns the response body as T,
 * limited to reference types; MHttpClient implements it, serializing the Data variants as JSON.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace DravaRel.Utils.Http.Interfaces
{
    public interface IHttpClient
    {
        Task<T> GetAsync<T>(string uri) where T : class;

        Task<T> PostAsync<T>(string uri, HttpContent content) where T : class;

        Task<T> PostDataAsync<T>(string uri, object data) where T : class;

        Task<T> PutDataAsync<T>(string uri, object data) where T : class;

        Task<T> PatchDataAsync<T>(string uri, HttpContent content) where T : class;

        Task<T> DeleteAsync<T>(string uri) where T : class;
    }
}
