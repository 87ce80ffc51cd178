/*
 * Declares the appointment contract: a read-only observable collection of AfsprakenGroep items,
 * plus operations that update it for a date range and extend a single Afspraak with details,
 * leerlingen and verantwoordingen. Most members return IObservable<Unit>, which carries no data
 * and only signals completion or failure. Callers must therefore read any loaded data from the
 * passed objects or from the exposed collection.
 */
using DynamicData;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IAfspraken
    {
        ReadOnlyObservableCollection<AfsprakenGroep> AfsprakenGroepen { get; }

        /// <summary>
        /// begin and end give the range to update; forceRefresh is false unless passed, as on the
        /// other members here.
        /// </summary>
        IObservable<Unit> UpdateAfsprakenAsync(DateTime begin, DateTime end, bool forceRefresh = false);

        IObservable<Unit> ExtendAfspraakWithDetails(Afspraak afspraak, bool forceRefresh = false);

        IObservable<Unit> ExtendAfspraakWithLeerlingenEnVerantwoordingen(Afspraak afspraak, bool forceRefresh = false);

        IObservable<Unit> UpdateVerantwoordingSelection(Afspraak afspraak, LeerlingDeelnemer deelnemer, IList<Entities.Agenda.Verantwoordingen.Reden> redenen);

        /// <summary>
        /// Unlike the other Extend members, this one emits a bool rather than Unit, so subscribers
        /// get a value along with completion.
        /// </summary>
        IObservable<bool> ExtendAfspraakWithVerantwoordingen(Afspraak afspraak, bool forceRefresh = false);

        IObservable<Unit> VerantwoordAfspraak(Afspraak afspraak);

        Task<IList<Afspraak>> GetGerelateerdeAfspraken(Afspraak afspraak);

        Task<Unit> RegistratiesOvernemen(Afspraak from, Afspraak to);

        IObservable<Unit> DeleteAfspraak(Afspraak afspraak);

        IObservable<Unit> UpdateTaak(Afspraak afspraak, TaakType type, string inhoud);

        /// <summary>
        /// Emits the created Afspraak and takes Persoon participants, whereas
        /// IAfsprakenRepo.CreateAfspraak takes Deelname items.
        /// </summary>
        IObservable<Afspraak> CreateAfspraak(Utils.Period period, IEnumerable<Persoon> deelnames, string inhoud, IEnumerable<string> locaties, string onderwerp);

        IObservable<Unit> WijzigingGelezen(Afspraak afspraak);
    }
}
