/*
 * Contract for paged text searches: each Task returns a total count plus one page of items,
 * selected by pageSize and skip.
 */
using DravaRel.Models.Entities.Contacten;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public interface IContactenRepo
    {
        Task<(int totalItems, IList<ContactPersoon> items)> GetContactPersonenAsync(string searchText, int pageSize, int skip);

        Task<(int totalItems, IList<ContactGroep> items)> GetContactGroepenAsync(string searchText, int pageSize, int skip);
    }
}
