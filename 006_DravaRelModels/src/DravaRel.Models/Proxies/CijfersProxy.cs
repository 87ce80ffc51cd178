/*
 * Fetches Les lists and CijferTeksten for URIs supplied by the caller through an IAuthHttpClient,
 * passing each URI unchanged and returning the client's task without further processing.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;

namespace DravaRel.Models.Proxies
{
    public class CijfersProxy : ICijfersProxy
    {
        public CijfersProxy(IAuthHttpClient http)
        {
            // A null client fails here, at construction, rather than on the first call.
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        private readonly IAuthHttpClient http;
        public Task<ZenApiList<Les>> GetLessen(string uri)
        {
            return http.GetAsync<ZenApiList<Les>>(uri);
        }

        public Task<CijferTeksten> GetCijferTeksten(string uri)
        {
            return http.GetAsync<CijferTeksten>(uri);
        }
    }
}
