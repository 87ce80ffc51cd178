/*
 * Reads for Leerling, Medewerker and Persoon objects. Eight methods return observables and take an
 * optional flag defaulting to false, named forceFetch in six and forceRefresh in two. The
 * medewerker and leerling searches are Task-based and paged instead: they take searchText,
 * pageSize and skip and return a total count with one page of results.
 */
using DravaRel.Models.Entities.Personen;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public interface IPersonenRepo
    {
        IObservable<Leerling> GetLeerling(Leerling leerling, bool forceFetch = false);

        IObservable<IList<Leerling>> GetJarigenAsync(bool forceFetch = false);

        IObservable<List<ContactgegevenBase>> GetContactgegevens(Persoon persoon, bool forceFetch = false);

        IObservable<List<Adresgegevens>> GetAdresgegevens(Persoon persoon, bool forceFetch = false);

        IObservable<IList<Ouder>> GetOuders(Leerling leerling, bool forceFetch = false);

        IObservable<IList<Aanmelding>> GetAanmeldingen(Leerling leerling, bool forceFetch = false);

        Task<(int totaalAantalMedewerkers, IList<Medewerker> medewerkers)> GetMedewerkersAsync(string searchText, int pageSize, int skip);

        Task<(int totaalAantalLeerlingen, IList<Leerling> leerlingen)> GetLeerlingenAsync(string searchText, int pageSize, int skip);

        IObservable<byte[]> GetFotoAsync(Persoon persoon, bool forceRefresh = false);

        IObservable<Medewerker> GetMedewerker(Medewerker medewerker, bool forceRefresh = false);
    }
}
