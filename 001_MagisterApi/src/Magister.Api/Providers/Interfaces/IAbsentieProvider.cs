/*
 * Declares absence access per user account: cached reads of all absences or of a UTC period, and a
 * call that marks absences read. Separate calls post a sick report for a person and period,
 * answered with a number and message pair. Synchronize and GetPeriode both take a period, a
 * SaveCacheMethod, a person id and an account id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.EventArgs;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
    public interface IAbsentieProvider {
        Absenties GetCached(Guid userAccountId);
        IEnumerable<Absentie> GetPeriodeFromCache(PeriodUTC periodUTC, Guid userAccountId);
        void ZetAbsentiesOpGelezen();

        Task<(string Nummer, string Bericht)> PostAbsentieMelding(int personId, PeriodUTC ziekMeldPeriode, string opmerking);
        Task<Absenties> Synchronize(PeriodUTC periodeUTC, Magister.Api.Enum.SaveCacheMethod method, int personId, Guid userAccountId);
        Task<Absenties> GetPeriode(PeriodUTC periodeUTC, Magister.Api.Enum.SaveCacheMethod method, int personId, Guid userAccountId);
    }
}
