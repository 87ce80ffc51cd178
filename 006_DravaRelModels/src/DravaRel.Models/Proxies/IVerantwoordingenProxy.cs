/*
 * Declares verantwoording API calls: reads of verantwoordingen, types and terugkommaatregelen as
 * ZenApiList, a post returning the new Id and Location, and a delete by URI.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Repos;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IVerantwoordingenProxy
    {
        Task<ZenApiList<Verantwoordingen>> Verantwoordingen(string uri);

        Task<(int Id, string Location)> PostVerantwoording(string uri, PostVerantwoording content);

        Task DeleteVerantwoording(string uri);

        Task<ZenApiList<TypeEntry>> VerantwoordingTypes(string uri);

        Task<ZenApiList<Entities.Agenda.Terugkommaatregel>> Terugkommaatregelen(string uri);
    }
}
