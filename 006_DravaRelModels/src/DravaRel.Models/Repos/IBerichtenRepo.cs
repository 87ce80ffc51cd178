/*
 * Observable contract for Map and Bericht data: folders, single messages, paged message lists,
 * attachments, uploads and a signature, with sends, updates and deletes emitting Unit. Reads of
 * Mappen, a Bericht, Berichten, Bijlagen, a thumbnail and the Handtekening take an optional
 * forceRefresh flag defaulting to false. OpenBijlage alone is Task-based rather than observable.
 */
using DravaRel.Models.Entities.Berichten;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DravaRel.Models.Repos
{
    public interface IBerichtenRepo
    {
        IObservable<IList<Map>> GetMappen(bool forceRefresh = false);

        IObservable<Bericht> GetBericht(Bericht bericht, bool forceRefresh = false);

        IObservable<Unit> UpdateBericht(Map map, Bericht bericht);

        IObservable<Unit> DeleteBericht(Bericht bericht, Map map, bool permanent);

        /// <summary>
        /// Emits a pair of an int and the BerichtBase items for the given Map and BerichtenQuery.
        /// </summary>
        IObservable<(int, IList<BerichtBase>)> GetBerichten(Map map, BerichtenQuery query, bool forceRefresh = false);

        IObservable<Unit> PostBericht(Bericht bericht);

        IObservable<IList<Bijlage>> GetBijlagen(Bericht bericht, bool forceRefresh = false);

        IObservable<BestandResponse> UploadBestand(FileResult bestand);

        IObservable<byte[]> GetThumb(Bijlage bijlage, bool forceRefresh = false);

        IObservable<double> DownloadBijlage(Bijlage bijlage);

        Task OpenBijlage(Bijlage bijlage);

        IObservable<string> Housekeep(TimeSpan daysToKeepAttachments);

        IObservable<Handtekening> GetSignature(bool forceRefresh = false);
    }
}
