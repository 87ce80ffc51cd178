/*
 * Declares personal-data reads for a person id: an external fetch, a fetch with a Source argument,
 * and a cache read. Unlike ILeerlingenPersoonlijkeGegevensProvider, it has no update method.
 */
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
    public interface ILeerlingenPersoonlijkeGegevensOuderProvider
    {
        Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId);
        Task<PersoonlijkeGegevens> GetPersoonlijkeGegevensAsync(Source source, int personId);

        PersoonlijkeGegevens GetFromCache(int personId);
    }
}
