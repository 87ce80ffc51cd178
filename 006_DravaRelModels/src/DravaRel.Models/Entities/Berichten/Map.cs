/*
 * Folder model holding its name, links, parent id and unread count from JSON, plus client-only
 * values that are not serialized: Depth, TotalCount and the loaded messages. Each internal setter
 * skips equal values before raising a change notification. Messages are kept in a DynamicData
 * ObservableCollectionExtended and exposed through a read-only wrapper that is rebuilt on each
 * read.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using DynamicData.Binding;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Berichten
{
    [DebuggerDisplay("{Naam}")]
    public class Map : EntityBase
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string blv;

        /// <summary>
        /// Starts as an empty MapLinks rather than null, so Links can be read before JSON or the
        /// setter supplies one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MapLinks blw = new MapLinks();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int blx;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int bly;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int blz;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int? bma;

        /// <summary>
        /// Ignored in JSON through the Berichten wrapper. Code outside the assembly sees it only
        /// read-only.
        /// </summary>
        [ExternalData]
        internal ObservableCollectionExtended<Bericht> BerichtenInternal { get; } = new ObservableCollectionExtended<Bericht>();

        internal Map()
        {
        }

        internal Map(Map source)
        {
            EntityExtension.CopyProperties(source, this, true);
        }

        [JsonProperty(PropertyName = "naam")]
        public string Naam
        {
            get => blv;
            internal set
            {
                if (string.Equals(blv, value, StringComparison.Ordinal)) return;
                blv = value;
                OnPropertyChanged(nameof(Naam));
            }
        }

        [JsonProperty(PropertyName = "links")]
        public MapLinks Links
        {
            get => blw;
            internal set
            {
                if (Equals(blw, value)) return;
                blw = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        [JsonProperty(PropertyName = "bovenliggendeId")]
        public int BovenliggendeId
        {
            get => blx;
            internal set
            {
                if (blx == value) return;
                blx = value;
                OnPropertyChanged(nameof(BovenliggendeId));
            }
        }

        [JsonProperty(PropertyName = "aantalOngelezen")]
        public int AantalOngelezen
        {
            get => bly;
            internal set
            {
                if (bly == value) return;
                bly = value;
                OnPropertyChanged(nameof(AantalOngelezen));
            }
        }

        /// <summary>
        /// Not in JSON, so it stays 0 until the assembly sets it.
        /// </summary>
        [JsonIgnore]
        public int Depth
        {
            get => blz;
            internal set
            {
                if (blz == value) return;
                blz = value;
                OnPropertyChanged(nameof(Depth));
            }
        }

        [JsonIgnore, ExternalData]
        public int? TotalCount
        {
            get => bma;
            internal set
            {
                // Both arguments are int?, so this binds to object.Equals: null equals null, and
                // null differs from any number, including 0.
                if (int.Equals(TotalCount, value)) return;
                bma = value;
                OnPropertyChanged(nameof(TotalCount));
            }
        }

        [JsonIgnore, ExternalData]
        public ReadOnlyObservableCollection<Bericht> Berichten => new ReadOnlyObservableCollection<Bericht>(BerichtenInternal);

        /// <summary>
        /// Copies property values through the copy constructor with EntityExtension.CopyProperties.
        /// </summary>
        public override object Clone() => new Map(this);
    }
}
