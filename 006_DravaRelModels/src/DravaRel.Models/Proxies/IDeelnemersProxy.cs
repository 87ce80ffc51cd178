/*
 * Declares one API read returning the LeerlingDeelnemer list at a URI, wrapped in ZenApiList.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IDeelnemersProxy
    {
        Task<ZenApiList<LeerlingDeelnemer>> Deelnemers(string uri);
    }
}
