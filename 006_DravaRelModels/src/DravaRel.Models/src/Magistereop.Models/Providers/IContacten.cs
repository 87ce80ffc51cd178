using DravaRel.Models.Entities.Contacten;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IContacten
    {
        Task<(int Total, IList<ContactPersoon> Items)> GetContactPersonenAsync(string searchText, int pageSize, int skip = 0);

        Task<(int Total, IList<ContactGroep> Items)> GetContactGroepenAsync(string searchText, int pageSize, int skip = 0);
    }
}
