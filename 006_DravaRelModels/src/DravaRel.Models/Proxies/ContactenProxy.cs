/*
 * Reads ContactPersoon and ContactGroep lists through an IAuthHttpClient. Each method forwards its
 * URI untouched and returns the client's deserialized ZenApiList task directly, so paging and
 * links are whatever the URI and the response carry.
 */
using System;
using DravaRel.Utils.Http.Interfaces;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Contacten;


namespace DravaRel.Models.Proxies
{
    public class ContactenProxy : IContactenProxy
    {
        public ContactenProxy(IAuthHttpClient http)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
        }

        private readonly IAuthHttpClient http;

        public Task<ZenApiList<ContactPersoon>> GetContactPersonenAsync(string uri)
        {
            return http.GetAsync<ZenApiList<ContactPersoon>>(uri);
        }
        public Task<ZenApiList<ContactGroep>> GetContactGroepenAsync(string uri)
        {
            return http.GetAsync<ZenApiList<ContactGroep>>(uri);
        }
    }
}
