/*
 * Declares one lookup that emits a Lesperiode for a given DateTime.
 */
using DravaRel.Models.Entities.Schoolstructuur;
using System;

namespace DravaRel.Models.Providers
{
    public interface ISchoolstructuur
    {
        IObservable<Lesperiode> GetLesperiode(DateTime dateTime);
    }
}
