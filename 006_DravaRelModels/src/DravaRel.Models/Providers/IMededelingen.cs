/*
 * Declares the announcements contract: a read-only observable collection with an update member,
 * detail loading for one Mededeling, and setting its gelezen state from a bool.
 */
using DynamicData;
using DravaRel.Models.Entities.Mededelingen;
using System;
using System.Collections.ObjectModel;
using System.Reactive;

namespace DravaRel.Models.Providers
{
    public interface IMededelingen
    {
        ReadOnlyObservableCollection<Mededeling> MededelingenCollection { get; }
        IObservable<Unit> UpdateMededelingen(bool forceRefresh = false);

        IObservable<Unit> ExtendMededelingWithDetails(Mededeling mededeling, bool forceRefresh = false);

        IObservable<Unit> SetMededelingGelezen(Mededeling mededeling, bool gelezen);
    }
}
