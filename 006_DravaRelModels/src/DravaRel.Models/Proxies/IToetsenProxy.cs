/*
 * Declares the test API calls: URI-driven reads returning a Toets or ZenApiList results, plus
 * writes. The Post members return the new Id and a Location string. PutBeoordeling returns a
 * Cijfer together with a list named AlleCijferkolommen.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IToetsenProxy
    {
        Task<Toets> GetToetsAsync(string uri);

        Task<ZenApiList<Toets>> GetToetsen(string uri);

        Task<ZenApiList<Koppeling>> GetKoppelingen(string uri);

        Task<ZenApiList<ToetsDeelnemer>> GetDeelnemers(string uri);

        Task<ZenApiList<GerelateerdeToetsDeelnemer>> GetGerelateerdeDeelnemers(string uri);

        Task<ZenApiList<Periode>> GetPerioden(string uri);

        Task<ZenApiList<Kolom>> GetKolommen(string uri);

        Task<ZenApiList<GerelateerdeToets>> GetHerkansingen(string uri);

        /// <summary>
        /// Takes the whole Koppeling list in a single call.
        /// </summary>
        Task UpdateKoppelingen(string uri, List<Koppeling> koppelingen);

        Task PutToets(string uri, Toets toets);

        Task DeleteToets(string uri, Toets toets);

        Task<(Cijfer Cijfer, IList<Entities.Cijfers.Cijfer> AlleCijferkolommen)> PutBeoordeling(string uri, Resultaat resultaat);

        Task<(int Id, string Location)> PostToets(string uri, Toets toets);

        Task UpdateLes(string uri, int lesId);

        /// <summary>
        /// Takes only a date besides the URI, so the source Toets can only be identified through
        /// the URI.
        /// </summary>
        Task<(int Id, string Location)> PostHerkansing(string uri, System.DateTime afnameOp);
    }
}
