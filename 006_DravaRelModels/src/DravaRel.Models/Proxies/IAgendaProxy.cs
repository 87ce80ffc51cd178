/*
 * Declares the agenda API calls. Each member takes a URI string and returns a Task, and list reads
 * come wrapped in ZenApiList. The Post members return the new item's Id and Self as a tuple, while
 * the Put, Delete and mark-as-read members return a plain Task.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using System.Reactive;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IAgendaProxy
    {
        Task<ZenApiList<Afspraak>> GetAfspraken(string uri);
        Task<ZenApiList<AfspraakWijziging>> AgendaWijzigingen(string uri);
        Task WijzigingGelezen(string uri);
        Task<Afspraak> GetAfspraak(string uri);

        Task<ZenApiList<Taak>> GetAfspraakTaken(string uri);
        Task DeleteAfspraak(string uri);
        Task<ZenApiList<Taak>> GetTaken(string uri);

        Task VerantwoordAfspraak(string uri);
        Task<ZenApiList<Afspraak>> GetGerelateerdeAfspraken(string uri);
        Task<Unit> RegistratiesOvernemen(string uri, Afspraak from);
        Task DeleteTaak(string uri);
        Task<(int Id, string Self)> PostTaak(string uri, Taak taak);
        Task PutTaak(string uri, Taak taak);
        Task<(int Id, string Self)> PostAfspraak(string uri, Afspraak afspraak);
    }
}
