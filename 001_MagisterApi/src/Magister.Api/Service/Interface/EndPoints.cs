/*
 * Builds the relative request paths and query strings for the REST API, one static member per
 * call. Calling code pairs each path with the HTTP verb and base address it chooses. Each builder
 * only formats text: ids and filter values are interpolated into the template as given, and
 * nothing is validated, URL-encoded or sent here. Several get, put and delete builders return the
 * same path, so only the verb tells those calls apart. Most members are internal;
 * PutRegisterAzureSubscription, DeleteUnregisterAzureSubscription and GetFeatures are public and
 * can be reached from other assemblies.
 */
using System;

namespace Magister.Api.Service.Interface
{
	public static class EndPoints
	{
        /// <summary>
        /// Both dates use the custom format yyyy-MM-dd, so any time of day in begin or einde is
        /// dropped before sending. DateTimeKind is not converted.
        /// </summary>
        internal static string GetHuidigeAanmeldingen(int persoonId, DateTime begin, DateTime einde)
        {
            return $"/api/leerlingen/{persoonId}/aanmeldingen?begin={begin:yyyy-MM-dd}&einde={einde:yyyy-MM-dd}";
        }

        /// <summary>
        /// GetAccount, like GetVersie, is a property rather than a method, so callers read it
        /// without parentheses and pass no person id.
        /// </summary>
        internal static string GetAccount => "/api/account";

        internal static string GetFoto(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/foto";
        }

        internal static string GetAdresLeerling(int persoonId)
        {
            return $"/api/personen/{persoonId}/adresprofiel";
        }

        internal static string GetAdresOuder(int persoonId)
        {
            return $"/api/personen/{persoonId}/adressen";
        }

        internal static string GetAfspraken(int persoonId, DateTime begin, DateTime eind)
        {
            return $"/api/personen/{persoonId}/afspraken?van={begin:yyyy-MM-dd}&tot={eind:yyyy-MM-dd}";
        }

        /// <summary>
        /// GetAfspraakAsync, DeleteAfspraakAsync and PutAfspraakAsync build the same appointment
        /// path. Despite the Async suffix, each returns a string synchronously.
        /// </summary>
        internal static string GetAfspraakAsync(int persoonId, int Id)
        {
            return $"/api/personen/{persoonId}/afspraken/{Id}";
        }

        internal static string DeleteAfspraakAsync(int personId, int Id)
        {
            return $"/api/personen/{personId}/afspraken/{Id}";
        }

        internal static string PostAfspraakAsync(int personId)
        {
            return $"/api/personen/{personId}/afspraken";
        }

        internal static string PutAfspraakAsync(int personId, int Id)
        {
            return $"/api/personen/{personId}/afspraken/{Id}";
        }
        
        /// <summary>
        /// Returns the same path as DeleteUnregisterAzureSubscription. installationId goes into the
        /// path as given, so a "/" inside it would add path segments.
        /// </summary>
        public static string PutRegisterAzureSubscription(string installationId)
        {
            return $"/api/m6app/notifications/installations/{installationId}";
        }

        public static string DeleteUnregisterAzureSubscription(string installationId)
        {
            return $"/api/m6app/notifications/installations/{installationId}";
        }

        /// <summary>
        /// parentId is a string, and a null value interpolates as empty, giving "?parentId=" with
        /// nothing after it.
        /// </summary>
        internal static string GetMappen(int persoonId, string parentId)
        {
            return $"/api/personen/{persoonId}/berichten/mappen?parentId={parentId}";
        }

        /// <summary>
        /// Adds count=true and gelezen=false to the folder filter, whereas GetBerichten filters on
        /// mapId alone.
        /// </summary>
        internal static string GetAantalOngelezenInMap(int persoonId, int mapId)
        {
            return $"/api/personen/{persoonId}/berichten?count=true&gelezen=false&mapId={mapId}";
        }

        internal static string DeleteMap(int persoonId, int mapId)
        {
            return $"/api/personen/{persoonId}/berichten/mappen/{mapId}";
        }

        internal static string GetBerichten(int persoonId, int mapId)
        {
            return $"/api/personen/{persoonId}/berichten?mapId={mapId}";
        }

        /// <summary>
        /// GetBericht and DeleteBericht share this path with berichtSoort=Bericht. GetMededeling
        /// differs only in berichtSoort=Mededeling, and PutBericht leaves berichtSoort out.
        /// </summary>
        internal static string GetBericht(int persoonId, int id)
        {
            return $"/api/personen/{persoonId}/berichten/{id}?berichtSoort=Bericht";
        }

        internal static string GetMededeling(int persoonId, int id)
        {
            return $"/api/personen/{persoonId}/berichten/{id}?berichtSoort=Mededeling";
        }

        internal static string DeleteBericht(int persoonId, int id)
        {
            return $"/api/personen/{persoonId}/berichten/{id}?berichtSoort=Bericht";
        }

        internal static string PutBericht(int persoonId, int id)
        {
            return $"/api/personen/{persoonId}/berichten/{id}";
        }

        internal static string PostBericht(int persoonId)
        {
            return $"/api/personen/{persoonId}/berichten";
        }

        /// <summary>
        /// PostBerichtMap and PutBerichtMap build the same folder collection path, and neither
        /// includes a folder id.
        /// </summary>
        internal static string PostBerichtMap(int persoonId)
        {
            return $"/api/personen/{persoonId}/berichten/mappen";
        }

        internal static string PutBerichtMap(int persoonId)
        {
            return $"/api/personen/{persoonId}/berichten/mappen";
        }        

        /// <summary>
        /// type and query go into the query string verbatim. A query containing "&amp;", "#" or
        /// spaces is not escaped here, so the caller must encode it for it to stay a single
        /// parameter.
        /// </summary>
        internal static string GetContactpersonen(int persoonId, string type, string query)
        {
            return $"/api/personen/{persoonId}/contactpersonen?contactPersoonType={type}&q={query}";
        }

        /// <summary>
        /// Uses a fixed soort=0 filter, whereas GetBronnenFromMap filters by parentId set to mapId.
        /// </summary>
        internal static string GetBronMappen(int persoonId)
        {
            return $"/api/personen/{persoonId}/bronnen?soort=0";
        }

        internal static string GetBronnenFromMap(int persoonId, int mapId)
        {
            return $"/api/personen/{persoonId}/bronnen?parentId={mapId}";
        }

        /// <summary>
        /// All three filter flags are hard-coded to false; only the person and registration ids
        /// vary.
        /// </summary>
        internal static string GetCijfers(int persoonId, int aanmeldingId)
        {
            return $"/api/personen/{persoonId}/aanmeldingen/{aanmeldingId}/cijfers/cijferoverzichtvooraanmelding?actievePerioden=false&alleenBerekendeKolommen=false&alleenPTAKolommen=false";
        }

        internal static string GetCijfersDetail(int persoonId, int aanmeldingId, int cijferkolomId)
        {
            return $"/api/personen/{persoonId}/aanmeldingen/{aanmeldingId}/cijfers/extracijferkolominfo/{cijferkolomId}";
        }

        internal static string GetCijfersGerelateerdeKolommen(int persoonId, int cijferkolomId)
        {
            return $"/api/personen/{persoonId}/cijfers/gerelateerdekolommen/{cijferkolomId}";
        }

        internal static string GetCijferPeriodesAsync(int persoonId, int aanmeldingId)
        {
            return $"/api/personen/{persoonId}/aanmeldingen/{aanmeldingId}/cijfers/cijferperiodenvooraanmelding";
        }

        /// <summary>
        /// The interpolated constants always give top=25&amp;skip=0, and no parameter changes them.
        /// </summary>
        internal static string GetLaatsteCijfers(int persoonId)
        {
            return $"/api/personen/{persoonId}/cijfers/laatste?top={25}&skip={0}";
        }

        /// <summary>
        /// The get and put profile builders return the same path; only the verb differs.
        /// </summary>
        internal static string GetProfielGetEndpoint(int persoonId)
        {
            return $"/api/personen/{persoonId}/profiel";
        }

        internal static string GetProfielPutEndpoint(int persoonId)
        {
            return $"/api/personen/{persoonId}/profiel";
        }

        internal static string GetOpdracht(int persoonId, int opdrachtId)
        {
            return $"/api/personen/{persoonId}/opdrachten/{opdrachtId}";
        }

        /// <summary>
        /// With the default empty status the path ends in "?status=" with an empty value; the
        /// parameter is not left out.
        /// </summary>
        internal static string GetOpdrachten(int persoonId, string status = "")
        {
            return $"/api/personen/{persoonId}/opdrachten?status={status}";
        }

        internal static string GetOpleidingsGegevens(int persoonId)
        {
            return $"/api/personen/{persoonId}/opleidinggegevensprofiel";
        }

        /// <summary>
        /// GetOuderAutorisatie and PutOuderAutorisatie share one path, under /api/leerlingen rather
        /// than /api/personen.
        /// </summary>
        internal static string GetOuderAutorisatie(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/autorisatie";
        }

        internal static string PutOuderAutorisatie(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/autorisatie";
        }

        internal static string GetProjecten(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/projecten";
        }

        internal static string GetProject(int persoonId, int projectId)
        {
            return $"/api/leerlingen/{persoonId}/projecten/{projectId}";
        }

        internal static string GetProjectOnderdeel(int persoonId, int projectId, int onderdeelId)
        {
            return $"/api/leerlingen/{persoonId}/projecten/{projectId}/onderdelen/{onderdeelId}";
        }

        /// <summary>
        /// searchFilter is inserted unencoded, and null gives "filter=" with nothing after it.
        /// </summary>
        internal static string GetScholenAsync(string searchFilter)
        {
            return $"/api/schools?filter={searchFilter}";
        }

        internal static string GetStudiewijzers(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/studiewijzers";
        }

        /// <summary>
        /// peildatum and vakIds arrive as already-formatted strings, so the caller sets their date
        /// format and id separator.
        /// </summary>
        internal static string GetStudiewijzersByVakId(int persoonId, string peildatum, string vakIds)
        {
            return $"/api/leerlingen/{persoonId}/studiewijzers?peildatum={peildatum}&vakken={vakIds}";
        }

        internal static string GetStudiewijzer(int persoonId, int studiewijzerId)
        {
            return $"/api/leerlingen/{persoonId}/studiewijzers/{studiewijzerId}";
        }

        /// <summary>
        /// Always appends gebruikMappenStructuur=true; no parameter turns it off.
        /// </summary>
        internal static string GetStudiewijzerOnderdeel(int persoonId, int studiewijzerId, int onderdeelId)
        {
            return $"/api/leerlingen/{persoonId}/studiewijzers/{studiewijzerId}/onderdelen/{onderdeelId}?gebruikMappenStructuur=true";
        }

        internal static string GetVersie => "/api/versie";

        /// <summary>
        /// Unlike GetHuidigeAanmeldingen, the range arrives as caller-formatted strings.
        /// GetVerantwoordingV2 returns exactly the same path.
        /// </summary>
        internal static string GetVerantwoording(int persoonId, string beginUTC, string eindUTC)
        {
            return $"/api/personen/{persoonId}/absenties?van={beginUTC}&tot={eindUTC}";
        }

        internal static string GetVerantwoordingV2(int persoonId, string beginUTC, string eindUTC)
        {
            return $"/api/personen/{persoonId}/absenties?van={beginUTC}&tot={eindUTC}";
        }

        internal static string PostAbsentieMelding(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/absentiemeldingen";
        }

        internal static string GetVakken(int persoonId, int aanmeldingId)
        {
            return $"/api/personen/{persoonId}/aanmeldingen/{aanmeldingId}/vakken";
        }

        /// <summary>
        /// Uses begin and einde as query keys, where the absence and keuzewerktijd builders use van
        /// and tot.
        /// </summary>
        internal static string GetTerugkommaatregelen(int persoonId, string beginUTC, string eindeUTC)
        {
            return $"/api/leerlingen/{persoonId}/verantwoordingen/terugkommaatregelen?begin={beginUTC}&einde={eindeUTC}";
        }

        public static string GetFeatures()
        {
            return $"/api/features";
        }

        /// <summary>
        /// The get builder reads keuzes. The post builder targets the inschrijvingen collection,
        /// and the delete builder adds inschrijvingId to that collection path.
        /// </summary>
        internal static string GetKeuzeWerkTijdGetEndpoint(int persoonId, string beginUTC, string eindUTC)
        {
            return $"/api/leerlingen/{persoonId}/keuzewerktijd/keuzes?van={beginUTC}&tot={eindUTC}";
        }

        internal static string GetKeuzeWerkTijdPostEndpoint(int persoonId)
        {
            return $"/api/leerlingen/{persoonId}/keuzewerktijd/inschrijvingen";
        }

        internal static string GetKeuzeWerkTijdDeleteEndpoint(int persoonId, int inschrijvingId)
        {
            return $"/api/leerlingen/{persoonId}/keuzewerktijd/inschrijvingen/{inschrijvingId}";
        }

        internal static string GetKinderenGetEndpoint(int persoonId)
        {
            return $"api/personen/{persoonId}/kinderen";
        }

        internal static string GetLeermiddelenGetEndpoint(int persoonId)
        {
            return $"/api/personen/{persoonId}/lesmateriaal";
        }

        internal static string GetNoncePostEndpoint()
        {
            return $"/api/nonce";
        }

        /// <summary>
        /// LeermiddelApiEndpoint
        /// </summary>
        internal static string GetLeermiddelAPIGetEndPoint(string nonce)
        {
            return $"api/redirect";
        }

        /// <summary>
        /// LeermiddelEcsLink
        /// </summary>
        internal static string GetLeermiddelECSGetEndPoint(string ean)
        {
            // Rooted at /ecs rather than /api, with ean placed as a path segment as given.
            return $"/ecs/dtdl/{ean}/redirect";
        }

        /// <summary>
        /// Keyed by a group id, and GetPersoonlijkeMentorGetEndpoint by a registration id, rather
        /// than by a person id.
        /// </summary>
        internal static string GetKlassenMentorenGetEndpoint(int groepId)
        {
            return $"/api/groepen/{groepId}/mentoren";
        }

        internal static string GetPersoonlijkeMentorGetEndpoint(int aanmeldingId)
        {
            return $"/api/aanmeldingen/{aanmeldingId}/mentor";
        }

        /// <summary>
        /// Apart from GetOuderavondUitnodiging, the ouderavond builders carry no person id. They
        /// are keyed by an invitation, enrolment or ouderavond id, or by nothing at all.
        /// </summary>
        internal static string GetOuderavondWeergavestatus()
        {
            return $"/api/ouderavonden/weergavestatus";
        }

        internal static string GetOuderavondenUitnodigingen()
        {
            return $"/api/ouderavonden/uitnodigingen";
        }

        internal static string PutOuderavondUitnodiging(int uitnodigingId)
        {
            return $"/api/ouderavonden/uitnodigingen/{uitnodigingId}";
        }

        internal static string GetUitnodigingPersoneel(int uitnodigingId)
        {
            return $"/api/ouderavonden/uitnodigingen/{uitnodigingId}/personeel";
        }

        internal static string GetOuderavondInschrijving(int inschrijvingId)
        {
            return $"/api/ouderavonden/inschrijvingen/{inschrijvingId}";
        }

        internal static string PutOuderavondInschrijving(int inschrijvingId)
        {
            return $"/api/ouderavonden/inschrijvingen/{inschrijvingId}";
        }

        internal static string GetOuderavondGespreksverzoeken(int ouderAvondId)
        {
            return $"/api/ouderavonden/{ouderAvondId}/gespreksverzoeken";
        }

        /// <summary>
        /// Enrolments are created under an ouderavond id here, but read and updated under their own
        /// id through GetOuderavondInschrijving and PutOuderavondInschrijving, which share one
        /// path.
        /// </summary>
        internal static string PostOuderavondInschrijving(int ouderAvondId)
        {
            return $"/api/ouderavonden/{ouderAvondId}/inschrijvingen";
        }

        internal static string GetOuderavondUitnodiging(int persoonId, int ouderavondId)
        {
            return $"/api/personen/{persoonId}/ouderavonden/{ouderavondId}/uitnodiging";
        }

        internal static string GetToestemmingen()
        {
            return "/api/toestemmingen";
        }

        /// <summary>
        /// GetToestemmingVragen and PostToestemmingVragen share the antwoorden path for one person.
        /// GetToestemmingen is the only toestemmingen builder without a person id.
        /// </summary>
        internal static string GetToestemmingVragen(int personId)
        {
            return $"/api/toestemmingen/personen/{personId}/antwoorden";
        }

        internal static string PostToestemmingVragen(int personId)
        {
            return $"/api/toestemmingen/personen/{personId}/antwoorden";
        }

	}
}
