/*
 * Validates search arguments and forwards paged contact-person and contact-group searches to the
 * contacts repository. Each call returns the repository's total match count together with one page
 * of results.
 */
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Repos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public class Contacten : IContacten
    {
        private readonly IContactenRepo contactenRepo;

        public Contacten(IContactenRepo contactenRepo)
        {
            this.contactenRepo = contactenRepo ?? throw new ArgumentNullException(nameof(contactenRepo));
        }

        public async Task<(int TotalCount, IList<ContactPersoon> Contacten)> GetContactPersonenAsync(string searchText, int pageSize, int skip = 0)
        {
            // Because the method is async, a null `searchText` faults the returned task instead of
            // throwing at the call site.
            if (searchText == null)
            {
                throw new ArgumentNullException(nameof(searchText));
            }

            // `pageSize` and `skip` pass through unchecked; range handling is left to the
            // repository.
            return await contactenRepo.GetContactPersonenAsync(searchText, pageSize, skip);
        }

        public async Task<(int TotalCount, IList<ContactGroep> Contacten)> GetContactGroepenAsync(string searchText, int pageSize, int skip = 0)
        {
            // As with persons, a null `searchText` surfaces as a faulted task.
            if (searchText == null)
            {
                throw new ArgumentNullException(nameof(searchText));
            }

            return await contactenRepo.GetContactGroepenAsync(searchText, pageSize, skip);
        }
    }
}
