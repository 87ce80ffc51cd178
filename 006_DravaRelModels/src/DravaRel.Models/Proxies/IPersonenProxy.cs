/*
 * Declares the person API reads: each takes a URI string and returns one entity, a ZenApiList of
 * entities, or raw bytes.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Personen;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IPersonenProxy
    {
        Task<ZenApiList<Medewerker>> GetMedewerkersAsync(string uri);
        Task<ZenApiList<Leerling>> GetLeerlingenAsync(string uri);
        Task<Leerling> GetLeerlingAsync(string uri);
        Task<ZenApiList<Aanmelding>> GetAanmeldingenAsync(string uri);
        Task<Ouder> GetOuderAsync(string uri);
        Task<Medewerker> GetMedewerkerAsync(string uri);
        Task<ZenApiList<Ouder>> GetOudersAsync(string uri);
        Task<ZenApiList<Adresgegevens>> GetAdresgegevensAsync(string uri);
        Task<ZenApiList<ContactgegevenBase>> GetContactgegevens(string uri);
        /// <summary>
        /// Returns raw bytes rather than a parsed entity, so the caller interprets them.
        /// </summary>
        Task<byte[]> Foto(string uri);
    }
}
