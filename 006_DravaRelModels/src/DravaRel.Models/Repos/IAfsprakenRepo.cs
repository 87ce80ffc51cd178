/*
 * Declares the GetType enum and the appointment repository. Reads take a Period and forceRefresh,
 * and GetAfsprakenAsync emits the appointments with their AfspraakWijziging entries as one tuple.
 * The Taak members create, update or delete a task on a given Afspraak.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Utils;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    /// <summary>
    /// Cache has value 0 and Fetch has value 1, so default(GetType) is Cache.
    /// </summary>
    public enum GetType
    {
        Cache,
        Fetch
    }

    public interface IAfsprakenRepo
    {
        IObservable<(IList<Afspraak> Afspraken, IList<AfspraakWijziging> Wijzigingen)> GetAfsprakenAsync(Period period, bool forceRefresh);

        IObservable<IList<Afspraak>> GetPersoonAfsprakenAsync(Persoon persoon, Period period, bool forceRefresh);

        IObservable<Afspraak> GetAfspraakAsync(Afspraak afspraak, bool forceRefresh);

        /// <summary>
        /// Takes an onCompleted callback in addition to returning an observable, so completion can
        /// be handled both ways.
        /// </summary>
        IObservable<Unit> VerantwoordAfspraak(Afspraak afspraak, Action<Unit> onCompleted);

        Task<IList<Afspraak>> GetGerelateerdeAfspraken(Afspraak afspraak);

        Task<Unit> RegistratiesOvernemen(Afspraak from, Afspraak to);

        IObservable<Unit> DeleteAfspraak(Afspraak afspraak);

        IObservable<Entities.Agenda.Taak> CreateTaak(Afspraak afspraak, TaakType type, string inhoud);

        IObservable<Unit> UpdateTaak(Afspraak afspraak, Entities.Agenda.Taak taak, TaakType type, string inhoud);

        IObservable<Unit> DeleteTaak(Afspraak afspraak, Entities.Agenda.Taak taak);

        /// <summary>
        /// Takes Deelname items, whereas IAfspraken.CreateAfspraak takes Persoon participants.
        /// </summary>
        IObservable<Afspraak> CreateAfspraak(Period period, IEnumerable<Deelname> deelnames, string inhoud, IEnumerable<string> locaties, string onderwerp);

        IObservable<Unit> WijzigingGelezen(Afspraak afspraak);
    }
}
