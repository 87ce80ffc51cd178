/*
 * Declares one API read returning the Lesperiode list at a URI, wrapped in ZenApiList.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Schoolstructuur;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface ISchoolstructuurProxy
    {
        Task<ZenApiList<Lesperiode>> GetLesperioden(string uri);
    }
}
