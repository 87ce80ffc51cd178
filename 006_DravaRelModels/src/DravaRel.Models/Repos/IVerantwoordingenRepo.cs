/*
 * Observable contract for Verantwoordingen on an Afspraak: reading them, posting one for a
 * LeerlingDeelnemer with a Reden, and deleting one. It also reads Terugkommaatregel entries for a
 * Persoon over a Period, the TypeEntry list, and a single Reden from a call that takes no
 * arguments.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Entities.Personen;
using DravaRel.Utils;
using System;
using System.Collections.Generic;
using System.Reactive;

namespace DravaRel.Models.Repos
{
    public interface IVerantwoordingenRepo
    {
        IObservable<IList<Verantwoordingen>> GetVerantwoordingenAsync(Afspraak afspraak, bool forceRefresh = false);

        IObservable<IList<Terugkommaatregel>> GetTerugkommaatregelen(Persoon persoon, Period period, bool forceRefresh = false);

        IObservable<Unit> PostVerantwoording(Afspraak afspraak, LeerlingDeelnemer deelnemer, Reden reden);

        IObservable<Unit> DeleteVerantwoording(Afspraak afspraak, LeerlingDeelnemer deelnemer, Verantwoording verantwoording);

        IObservable<IList<TypeEntry>> GetVerantwoordingTypesAsync(bool forceRefresh = false);

        IObservable<Reden> GetDefaultActiefPresentReden();
    }
}
