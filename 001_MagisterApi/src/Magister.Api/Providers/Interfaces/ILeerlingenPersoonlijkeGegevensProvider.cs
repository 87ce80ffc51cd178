/*
 * Declares the same reads as ILeerlingenPersoonlijkeGegevensOuderProvider, plus
 * UpdateProfielGegegevens. That method takes the whole PersoonlijkeGegevens object and a person id
 * and returns a plain Task, with no result value.
 */
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
    public interface ILeerlingenPersoonlijkeGegevensProvider
    {
        Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId);
        Task UpdateProfielGegegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId);
        Task<PersoonlijkeGegevens> GetPersoonlijkeGegevensAsync(Source source, int personId);

        PersoonlijkeGegevens GetFromCache(int personId);
    }
}
