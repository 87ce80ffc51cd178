/*
 * Reads school lesson periods through ISchoolstructuurProxy, using the BaseRepo Get helper with
 * the fixed path /api/lesperioden and DataRefresh.VerySlow. It finds the period that contains a
 * given moment by filtering that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Utils;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos
{
    public class SchoolstructuurRepo : BaseRepo, ISchoolstructuurRepo
    {
        private readonly ISchoolstructuurProxy schoolstructuurProxy;

        public SchoolstructuurRepo(IConnectivity connectivity,
            IObjectCache objectCache,
            ISchoolstructuurProxy schoolstructuurProxy)
            : base(connectivity, objectCache)
        {
            this.schoolstructuurProxy = schoolstructuurProxy ?? throw new ArgumentNullException(nameof(schoolstructuurProxy));
        }

        /// <summary>
        /// The first period for which FallsWithin places dateTime between Begin and End is emitted,
        /// or null when none matches, and GetLesperioden is always called without forcing a
        /// refresh.
        /// </summary>
        public IObservable<Lesperiode> GetLesperiode(DateTime dateTime) 
            => GetLesperioden().Select(lesperioden => lesperioden.FirstOrDefault(lesperiode => dateTime.FallsWithin(lesperiode.Begin, lesperiode.End)));

        public IObservable<IList<Lesperiode>> GetLesperioden(bool forceRefresh = false)
        {
            // forceRefresh goes through GetOrFetch, whereas the person reads use GetAndFetch, and
            // only Items leaves the list wrapper.
            return Get($"/api/lesperioden",
                    schoolstructuurProxy.GetLesperioden,
                    forceRefresh.GetOrFetch(),
                    DataRefresh.VerySlow)
                .Select(zenList => zenList.Items);
        }
    }
}
