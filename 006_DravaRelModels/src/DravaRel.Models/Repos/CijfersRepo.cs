/*
 * Loads grade texts for a column and lessons for the active user's employee over a period. Each
 * method builds a URI and passes it to the base class's Get, together with a proxy fetch function,
 * a refresh speed and the converted forceRefresh flag. The lessons call unwraps the returned list
 * to its Items.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

namespace DravaRel.Models.Repos
{
    public class CijfersRepo : BaseRepo, ICijfersRepo
    {
        private readonly IAccounts accounts;
        private readonly ICijfersProxy cijfersProxy;

        public CijfersRepo(
            IConnectivity connectivity,
            IObjectCache objectCache,
            IAccounts accounts,
            ICijfersProxy cijfersProxy)
            : base(connectivity, objectCache)
        {
            this.accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            this.cijfersProxy = cijfersProxy ?? throw new ArgumentNullException(nameof(cijfersProxy));
        }

        public IObservable<CijferTeksten> GetCijferTeksten(Kolom kolom, bool forceRefresh = false)
        {
            return Get(KolomTekstenEndpoint(kolom), forceRefresh.GetAndFetch()).Select(cijferteksten => cijferteksten);
        }

        private Endpoint<CijferTeksten> KolomTekstenEndpoint(Kolom kolom)
        {
            // The URI comes from the column's Teksten link, so a null column or link fails here;
            // Endpoint maps Slow to an absolute expiration ten days ahead.
            return EndPoint(kolom.Links.Teksten, cijfersProxy.GetCijferTeksten, DataRefresh.Slow);
        }

        public IObservable<IEnumerable<Les>> GetLessen(Period period, bool forceRefresh = false)
        {
            // Requires an active user account with a Medewerker; the period's Begin and End become
            // the begin and einde query values.
            string uri = DefaultMedewerkerLessenUri(accounts.ActiveUserAccount.Medewerker, period.Begin, period.End);
            return Get(uri, cijfersProxy.GetLessen, forceRefresh.GetAndFetch(), DataRefresh.Slow).Select(zenApiList => zenApiList.Items);
        }

        internal static string DefaultMedewerkerLessenUri(Medewerker medewerker, DateTime begin, DateTime end) =>
            $"/api/medewerkers/{medewerker.Id}/lessen?begin={begin.ToZenDateString()}&einde={end.ToZenDateString()}";
    }
}
