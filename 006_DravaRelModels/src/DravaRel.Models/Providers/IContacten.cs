/*
 * Declares paged contact search: each call takes search text, a page size and an optional skip,
 * and returns the total count alongside one list of persons or groups.
 */
using DravaRel.Models.Entities.Contacten;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IContacten
    {
        Task<(int TotalCount, IList<ContactPersoon> Contacten)> GetContactPersonenAsync(string searchText, int pageSize, int skip = 0);

        Task<(int TotalCount, IList<ContactGroep> Contacten)> GetContactGroepenAsync(string searchText, int pageSize, int skip = 0);
    }
}
