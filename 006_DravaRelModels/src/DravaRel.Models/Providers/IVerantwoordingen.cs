/*
 * Declares a read-only observable collection of TypeEntry items and a member to update it, with
 * forceRefresh false by default.
 */
using DynamicData;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using System;
using System.Collections.ObjectModel;
using System.Reactive;

namespace DravaRel.Models.Providers
{
    public interface IVerantwoordingen
    {
        ReadOnlyObservableCollection<TypeEntry> Types { get; }

        IObservable<Unit> UpdateVerantwoordingTypesAsync(bool forceRefresh = false);
    }
}
