/*
 * Observable reads of the Lesperiode for a given DateTime and of a Lesperiode list.
 */
using DravaRel.Models.Entities.Schoolstructuur;
using System;
using System.Collections.Generic;

namespace DravaRel.Models.Repos
{
    public interface ISchoolstructuurRepo
    {
        IObservable<Lesperiode> GetLesperiode(DateTime dateTime);

        IObservable<IList<Lesperiode>> GetLesperioden(bool forceRefresh = false);
    }
}
