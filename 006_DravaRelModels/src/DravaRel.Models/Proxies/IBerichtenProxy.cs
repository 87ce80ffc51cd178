/*
 * Declares the message API calls: mostly URI-driven Task reads and writes, with lists wrapped in
 * ZenApiList. DeleteBericht and MoveBericht take the Bericht itself and no URI, and MoveBericht
 * also takes a target map id.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Berichten;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DravaRel.Models.Proxies
{
    public interface IBerichtenProxy
    {
        Task<Bericht> GetBericht(string uri);

        Task<ZenApiList<BerichtBase>> GetBerichten(string uri);

        Task<ZenApiList<Map>> GetMappen(string uri);

        Task PutBericht(string uri, Bericht bericht);

        Task DeleteBericht(Bericht bericht);

        Task MoveBericht(Bericht bericht, int mapId);

        Task PostBericht(string uri, Bericht bericht);

        Task<ZenApiList<Bijlage>> GetBijlagen(string uri);

        Task<byte[]> GetThumb(string uri);

        /// <summary>
        /// Emits byte arrays as an observable rather than one Task result; the long from gives the
        /// starting position.
        /// </summary>
        IObservable<byte[]> DownloadBijlage(string sourceUri, long from);

        Task<Handtekening> GetSignature(string uri);
        Task<List<BestandResponse>> UploadBestand(string uri, FileResult bestand);
    }
}
