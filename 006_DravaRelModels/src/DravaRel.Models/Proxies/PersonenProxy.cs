/*
 * Offers read-only lookups for people, their registrations, addresses, contact details and photos
 * through an IAuthHttpClient, returning either single records or ZenApiList collections. Each
 * method passes the caller's URI straight to GetAsync with the expected result type and returns
 * that task unchanged. URIs, paging and error handling are therefore left to the caller and the
 * client.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Personen;
using DravaRel.Utils.Http.Interfaces;

namespace DravaRel.Models.Proxies
{
    public class PersonenProxy : IPersonenProxy
    {
        public PersonenProxy(IAuthHttpClient http)
        {
            // A null client is rejected here, before any request can be made.
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        private readonly IAuthHttpClient http;

        public Task<ZenApiList<Medewerker>> GetMedewerkersAsync(string uri)
        {
            return http.GetAsync<ZenApiList<Medewerker>>(uri);
        }

        public Task<ZenApiList<Leerling>> GetLeerlingenAsync(string uri)
        {
            return http.GetAsync<ZenApiList<Leerling>>(uri);
        }

        public Task<Leerling> GetLeerlingAsync(string uri)
        {
            return http.GetAsync<Leerling>(uri);
        }

        public Task<ZenApiList<Aanmelding>> GetAanmeldingenAsync(string uri)
        {
            return http.GetAsync<ZenApiList<Aanmelding>>(uri);
        }

        public Task<Ouder> GetOuderAsync(string uri)
        {
            return http.GetAsync<Ouder>(uri);
        }

        public Task<ZenApiList<Ouder>> GetOudersAsync(string uri)
        {
            return http.GetAsync<ZenApiList<Ouder>>(uri);
        }

        public Task<ZenApiList<Adresgegevens>> GetAdresgegevensAsync(string uri)
        {
            return http.GetAsync<ZenApiList<Adresgegevens>>(uri);
        }
        
        public Task<ZenApiList<ContactgegevenBase>> GetContactgegevens(string uri)
        {
            return http.GetAsync<ZenApiList<ContactgegevenBase>>(uri);
        }

        /// <summary>
        /// The photo is requested as a raw byte array rather than as a deserialized entity.
        /// </summary>
        public Task<byte[]> Foto(string uri)
        {
            return http.GetAsync<byte[]>(uri);
        }

        public Task<Medewerker> GetMedewerkerAsync(string uri)
        {
            return http.GetAsync<Medewerker>(uri);
        }
    }
}
