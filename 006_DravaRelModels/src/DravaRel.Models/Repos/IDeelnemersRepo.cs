/*
 * Declares an observable read of LeerlingDeelnemer lists for an Afspraak and DeelnameType.
 */
using DravaRel.Models.Entities.Agenda;
using System;
using System.Collections.Generic;

namespace DravaRel.Models.Repos
{
    public interface IDeelnemersRepo
    {
        IObservable<IList<LeerlingDeelnemer>> GetDeelnemersAsync(Afspraak afspraak, DeelnameType type, bool forceRefresh = false);
    }
}
