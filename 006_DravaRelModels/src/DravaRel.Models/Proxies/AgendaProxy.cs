/*
 * Maps agenda operations one-to-one onto HTTP calls through the shared authenticated client. Every
 * method takes a ready-made uri, usually a link read from an entity, and issues a single GET,
 * POST, PUT or DELETE. Write operations build their JSON bodies by hand with only the fields
 * listed in the code. The create methods return the new resource's id and self link, which are
 * read from the response headers rather than the body.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Text;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Http;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Proxies {
  public class AgendaProxy : IAgendaProxy {
    private readonly IAuthHttpClient http;

    public AgendaProxy(IAuthHttpClient http) {
      this.http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public Task<Afspraak> GetAfspraak(string uri) => http.GetAsync<Afspraak>(uri);

    public Task<ZenApiList<Taak>> GetAfspraakTaken(string uri) => http.GetAsync<ZenApiList<Taak>>(uri);

    public Task<ZenApiList<Afspraak>> GetAfspraken(string uri) => http.GetAsync<ZenApiList<Afspraak>>(uri);

    public Task<ZenApiList<AfspraakWijziging>> AgendaWijzigingen(string uri) => http.GetAsync<ZenApiList<AfspraakWijziging>>(uri);

    /// <summary>
    /// Marking a change as read is a DELETE on its uri, the same call shape as DeleteAfspraak.
    /// </summary>
    public Task WijzigingGelezen(string uri) => http.DeleteAsync(uri);

    public Task DeleteAfspraak(string uri) => http.DeleteAsync(uri);

    public Task<ZenApiList<Taak>> GetTaken(string uri) => http.GetAsync<ZenApiList<Taak>>(uri);

    /// <summary>
    /// The POST carries an empty body because only the uri identifies the action, but PostAsync
    /// still needs a content object.
    /// </summary>
    public Task VerantwoordAfspraak(string uri) => http.PostAsync(uri, new StringContent(string.Empty));

    public Task<ZenApiList<Afspraak>> GetGerelateerdeAfspraken(string uri) => http.GetAsync<ZenApiList<Afspraak>>(uri);

    /// <summary>
    /// Sends JSON with a single field "from" holding the source afspraak's Id, and returns Unit so
    /// observable pipelines get a value to continue with.
    /// </summary>
    public async Task<Unit> RegistratiesOvernemen(string uri, Afspraak from) {
      var content = new StringContent(JObject.FromObject(new { from = from.Id }).ToString(), Encoding.UTF8, "application/json");
      await http.PostAsync(uri, content);
      return Unit.Default;
    }

    public Task DeleteTaak(string uri) => http.DeleteAsync(uri);

    /// <summary>
    /// The id and self link are parsed from the response headers by StripIdAndSelfLinkFromHeaders,
    /// not from a response body.
    /// </summary>
    public async Task<(int Id, string Self)> PostTaak(string uri, Taak taak) {
      var content = TaakJson(taak);
      var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
      var response = await http.PostAsync(uri, httpContent);
      return response.Headers.StripIdAndSelfLinkFromHeaders();
    }

    public Task PutTaak(string uri, Taak taak) {
      var content = TaakJson(taak);
      var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
      return http.PutAsync(uri, httpContent);
    }
    /// <summary>
    /// Only inhoud and type are serialised, and both PostTaak and PutTaak use this body.
    /// </summary>
    static string TaakJson(Taak taak) => JObject.FromObject(new {
      inhoud = taak.Inhoud,
      type = taak.Type
    }).ToString();

    #region Afspraak

    /// <summary>
    /// Start and end are sent in UTC, and each deelnemer type is sent as its lowercased enum name,
    /// so a member named Groep goes out as "groep".
    /// </summary>
    public async Task<(int Id, string Self)> PostAfspraak(string uri, Afspraak afspraak) {
      var content = JObject.FromObject(new {
        locaties = afspraak.LocatiesInternal.Select(l => new { omschrijving = l.Omschrijving }),
        start = afspraak.Period.Begin.ToUniversalTime(),
        einde = afspraak.Period.End.ToUniversalTime(),
        onderwerp = afspraak.Onderwerp,
        inhoud = afspraak.Inhoud,
        deelnemers = afspraak.DeelnamesInternal.Select(deelnemer => new { id = deelnemer.Id, type = deelnemer.Type.ToString().ToLower() })
      }).ToString();

      var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
      var response = await http.PostAsync(uri, httpContent);
      return response.Headers.StripIdAndSelfLinkFromHeaders();
    }
    #endregion
  }
}
