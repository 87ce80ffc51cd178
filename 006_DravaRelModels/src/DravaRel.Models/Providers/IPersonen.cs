/*
 * Declares the person contract. Most members extend a Persoon or Leerling in place with further
 * data and signal completion through IObservable<Unit>. The search members instead return a total
 * count plus one list of Medewerker or Leerling items.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Personen;
using Persoon = DravaRel.Models.Entities.Personen.Persoon;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IPersonen
    {
        /// <summary>
        /// This member and the next also need the UserAccount, so callers must have an account at
        /// hand besides the person.
        /// </summary>
        IObservable<Unit> ExtendLeerlingWithGegevensAndOuders(Leerling leerling, UserAccount account, bool forceRefresh = false);

        IObservable<Unit> ExtendPersoonWithAdresAndContactGegevens(Persoon persoon, UserAccount account, bool forceRefresh = false);

        Task<(int totalCount, IList<Medewerker> medewerkers)> GetMedewerkersAsync(string searchText, int pageSize, int skip = 0);

        Task<(int totalCount, IList<Leerling> leerlingen)> GetLeerlingenAsync(string searchText, int pageSize, int skip = 0);

        IObservable<Unit> ExtendLeerlingWithStamklas(Leerling leerling, bool forceRefresh = false);

        /// <summary>
        /// Emits a list of Leerling rather than extending a passed object, unlike the members
        /// around it.
        /// </summary>
        IObservable<IList<Leerling>> GetJarigenAsync(bool forceRefresh = false);
        IObservable<Unit> ExtendPersonWithFoto(Persoon persoon, bool forceRefresh = false);
        /// <summary>
        /// List form of ExtendPersonWithFoto, returning a single observable for the whole list.
        /// </summary>
        IObservable<Unit> ExtendPersonsWithFoto(IList<Persoon> personen, bool forceRefresh = false);
        IObservable<Unit> ExtendPersoonWithDetails(Persoon persoon, bool forceRefresh = false);
        IObservable<Unit> ExtendPersoonWithAfsprakenForToday(Persoon persoon, bool forceRefresh = false);
    }
}
