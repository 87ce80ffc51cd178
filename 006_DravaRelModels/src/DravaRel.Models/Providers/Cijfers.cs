/*
 * Passes grade requests through to the grades repository. Column text values are loaded on demand
 * into the `Kolom` and assigned on the main thread.
 */
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Utils;

namespace DravaRel.Models.Providers
{
    public class Cijfers : ICijfers
    {
        private readonly ICijfersRepo cijfersRepo;

        public Cijfers(ICijfersRepo cijfersRepo)
        {
            this.cijfersRepo = cijfersRepo ?? throw new ArgumentNullException(nameof(cijfersRepo));
        }

        public IObservable<IEnumerable<Les>> GetLessen(Period period, bool forceRefresh) =>
            cijfersRepo.GetLessen(period, forceRefresh);

        public IObservable<Unit> ExtendKolomWithCijferTeksten(Kolom kolom, bool forceRefresh = false) =>
            Observable.If(() => kolom.IsTekstInvoeren,
                Observable.Defer(() =>
                    cijfersRepo.GetCijferTeksten(kolom, forceRefresh)
                        .DoOnMainThread(cijferTeksten => kolom.Teksten = cijferTeksten)
                        .ToUnit()));
    }
}
