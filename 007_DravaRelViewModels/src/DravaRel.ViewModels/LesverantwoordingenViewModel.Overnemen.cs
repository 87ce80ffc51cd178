/*
 * After VerantwoordAfspraak finishes for the current Afspraak, each related Afspraak is handled
 * one at a time and the collected results go to OnVerantwoordRecentLesSuccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Models.Entities.Agenda;

namespace DravaRel.ViewModels
{
    public partial class LesverantwoordingenViewModel
    {
        private IObservable<Unit> OnAfsprakenToCopyRegistratiesToSelected(IList<Afspraak> gerelateerde)
        {
            // Concat subscribes to each per-Afspraak observable only after the previous one
            // completes; an empty list skips straight to a single Unit.
            var overnemen = gerelateerde.Any()
                ? gerelateerde.ToObservable()
                    .Select(OnVerantwoordingenOvernemenFailure)
                    .Concat()
                    .ToList()
                    .SelectMany(OnVerantwoordRecentLesSuccess)
                : Observable.Return(Unit.Default);

            // Nothing in overnemen runs until this last value has arrived.
            return Model.Afspraken.VerantwoordAfspraak(Afspraak)
                .LastOrDefaultAsync()
                .SelectMany(_ => overnemen);
        }
    }
}
