/*
 * Declares two grade API reads: the CijferTeksten at a URI and a ZenApiList of Les items.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface ICijfersProxy
    {
        Task<CijferTeksten> GetCijferTeksten(string uri);

        Task<ZenApiList<Les>> GetLessen(string uri);
    }
}
