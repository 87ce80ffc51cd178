/*
 * Declares contact API reads returning ZenApiList results of persons and groups; they take only a
 * URI, so any search or paging must be encoded in it.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Contacten;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IContactenProxy
    {
        Task<ZenApiList<ContactPersoon>> GetContactPersonenAsync(string uri);
        Task<ZenApiList<ContactGroep>> GetContactGroepenAsync(string uri);
    }
}
