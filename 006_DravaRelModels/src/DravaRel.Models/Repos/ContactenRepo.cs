/*
 * Runs paged searches for contact persons and contact groups. Each call builds a query URI from
 * the search text, page size and offset, awaits the proxy, and returns the server's total count
 * together with that page's items. These calls go straight to the proxy rather than through the
 * base class's Get.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Utils.Services;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public class ContactenRepo : BaseRepo, IContactenRepo
    {
        private readonly IContactenProxy contactenProxy;

        public ContactenRepo(IConnectivity connectivity, IObjectCache objectCache, IContactenProxy contactenProxy)
            : base(connectivity, objectCache)
        {
            this.contactenProxy = contactenProxy ?? throw new ArgumentNullException(nameof(contactenProxy));
        }

        public async Task<(int totalItems, IList<ContactPersoon> items)> GetContactPersonenAsync(string searchText, int pageSize, int skip)
        {
            string uri = ContactPersonenSearchUri(searchText, pageSize, skip);
            ZenApiList<ContactPersoon> result = await contactenProxy.GetContactPersonenAsync(uri);
            // TotalCount is the full match count, not the page length, so callers can tell how
            // many pages remain; for example, pageSize 20 with skip 40 asks for the third page of
            // twenty.
            return (result.TotalCount, result.Items);
        }

        public async Task<(int totalItems, IList<ContactGroep> items)> GetContactGroepenAsync(string searchText, int pageSize, int skip)
        {
            string uri = ContactGroepSearchUri(searchText, pageSize, skip);
            ZenApiList<ContactGroep> result = await contactenProxy.GetContactGroepenAsync(uri);
            return (result.TotalCount, result.Items);
        }

        /// <summary>
        /// A null searchText interpolates as an empty string, giving q= with no value.
        /// </summary>
        internal static string ContactPersonenSearchUri(string searchText, int pageSize, int skip) =>
            $"/api/contacten/personen?q={searchText}&top={pageSize}&skip={skip}";

        internal static string ContactGroepSearchUri(string searchText, int pageSize, int skip) =>
            $"/api/contacten/groepen?q={searchText}&top={pageSize}&skip={skip}";
    }
}
