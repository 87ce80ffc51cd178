/*
 * Declares the messaging contract: folders as a read-only observable collection plus a PostvakIn
 * folder, and operations to load folders, fill a Map with messages, and extend a Bericht with
 * details and bijlagen. It also marks, removes and sends messages. Attachment handling is split
 * three ways: DownloadBijlage emits doubles, OpenBijlage returns a Task, and UploadBestand takes a
 * Xamarin.Essentials FileResult.
 */
using DynamicData;
using DravaRel.Models.Providers;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Entities.Contacten;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DravaRel.Models.Providers
{
    public interface IBerichten
    {
        ReadOnlyObservableCollection<Map> Mappen { get; }

        Map PostvakIn { get; }

        IObservable<Unit> UpdateMappen(bool forceRefresh = false);

        IObservable<Unit> ExtendMapWithBerichten(Map map, BerichtenUpdate update);

        IObservable<Unit> ExtendBerichtWithDetails(Bericht bericht, bool forceRefresh = false);

        IObservable<Unit> ExtendBerichtWithBijlagen(Bericht bericht, bool forceRefresh = false);

        IObservable<Unit> SetBerichtGelezen(Bericht bericht);

        IObservable<Unit> RemoveBericht(Bericht bericht);

        IObservable<Unit> SendBericht(string onderwerp, IEnumerable<IContact> ontvangers, string inhoud, IEnumerable<Bestand> bestanden);

        /// <summary>
        /// Emits a sequence of double values instead of Unit, so subscribers receive numbers while
        /// the download runs.
        /// </summary>
        IObservable<double> DownloadBijlage(Bijlage bijlage);

        Task OpenBijlage(Bijlage bijlage);

        IObservable<BestandResponse> UploadBestand(FileResult bestand);

        /// <summary>
        /// The parameter is a TimeSpan, so a caller passes, for example, TimeSpan.FromDays(30), not
        /// a bare day count.
        /// </summary>
        IObservable<Unit> Housekeep(TimeSpan daysToKeepAttachments);

        IObservable<Bericht> GetNewBericht(int berichtId);

        IObservable<Handtekening> GetSignature(bool forceRefresh = false);
    }
}
