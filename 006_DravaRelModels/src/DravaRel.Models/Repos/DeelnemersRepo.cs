/*
 * Loads the participants of an appointment, filtered by participation type, through the base
 * class's Get with Normal refresh. It uses the appointment's own Deelnemers link when present and
 * otherwise a URI built from the active account's Id and the appointment Id.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;

namespace DravaRel.Models.Repos
{
    public class DeelnemersRepo : BaseRepo, IDeelnemersRepo
    {
        private readonly IAccounts accounts;
        private readonly IDeelnemersProxy proxy;

        public DeelnemersRepo(IAccounts accounts, IConnectivity connectivity, IObjectCache objectCache, IDeelnemersProxy deelnemersProxy)
            : base(connectivity, objectCache)
        {
            this.accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            this.proxy = deelnemersProxy ?? throw new ArgumentNullException(nameof(deelnemersProxy));
        }

        public IObservable<IList<LeerlingDeelnemer>> GetDeelnemersAsync(Afspraak afspraak, DeelnameType type, bool forceRefresh = false)
        {
            // Only a null link triggers the fallback; an empty string is used as it is.
            string uri = afspraak.Links.Deelnemers ?? DefaultDeelnemersUri(afspraak);
            // The type is appended with a leading question mark, as the URI's first query
            // parameter.
            uri += $"?type={DeelnemerTypeQueryString(type)}";
            return Get(uri, proxy.Deelnemers, forceRefresh.GetAndFetch(), DataRefresh.Normal).Select(zenList => zenList.Items);
        }

        /// <summary>
        /// Needs accounts.ActiveUserAccount to be set; the path takes the account's own Id, not a
        /// Medewerker Id.
        /// </summary>
        internal string DefaultAfspraakUri(Afspraak afspraak) =>
            $"/api/medewerkers/{accounts.ActiveUserAccount.Id}/afspraken/{afspraak.Id}";

        internal string DefaultDeelnemersUri(Afspraak afspraak) =>
            DefaultAfspraakUri(afspraak) + "/deelnemers";

        static string DeelnemerTypeQueryString(DeelnameType type)
        {
            switch (type)
            {
                case DeelnameType.Leerling:
                case DeelnameType.Docent:
                case DeelnameType.Groep:
                case DeelnameType.Lokaal:
                case DeelnameType.Vak:
                    // The five supported values are passed through FirstCharToLower with the
                    // invariant culture, so the result does not depend on the device's culture.
                    return type.ToString().FirstCharToLower(CultureInfo.InvariantCulture);
            }

            // Any other value, including an undefined cast, throws here while GetDeelnemersAsync
            // builds its URI, so the exception reaches the caller directly instead of arriving
            // through the observable.
            throw new ArgumentException($"Unsupported value for {nameof(DeelnameType)}: {type}");
        }
    }
}
