/*
 * Declares announcement API calls: reads by URI, and PutMededeling, which takes only the
 * Mededeling and no URI.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Mededelingen;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IMededelingenProxy
    {
        Task<ZenApiList<Mededeling>> GetMededelingen(string uri);

        Task<Mededeling> GetMededeling(string uri);

        Task PutMededeling(Mededeling mededeling);
    }
}
