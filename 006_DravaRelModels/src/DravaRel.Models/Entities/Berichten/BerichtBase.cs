/*
 * Message model that raises a change notification for every property whose value really changes,
 * so bound views can refresh. Every setter is internal and returns early when the new value equals
 * the stored one, so repeated assignments raise no events. FirstContact and DisplayContacts are
 * computed from Afzender, Ontvangers and MapId, which is why the Afzender and MapId setters also
 * raise notifications for those two names. Recipients, attachments and files live in internal
 * mutable collections and are exposed publicly only through read-only wrappers.
 */
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace DravaRel.Models.Entities.Berichten
{
    public class BerichtBase : EntityBase
    {
        /// <summary>
        /// MapId is compared with this value to choose between showing the sender and showing the
        /// recipients.
        /// </summary>
        const int VerzondenMapId = 2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string bku;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Afzender bkv;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool bkw;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool bkx;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool bky;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime bkz;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BerichtLinks bla;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int blb;

        /// <summary>
        /// Created once and never replaced, so JSON deserialization and internal code fill it by
        /// adding items. The public Ontvangers wrapper is ignored in JSON, so the list is written
        /// only once, under "ontvangers".
        /// </summary>
        [JsonProperty(PropertyName = "ontvangers")]
        internal ObservableCollection<Contact> OntvangersInternal { get; } = new ObservableCollection<Contact>();

        [ExternalData]
        internal ObservableCollection<Bijlage> BijlagenInternal { get; } = new ObservableCollection<Bijlage>();

        [ExternalData]
        internal ObservableCollection<UploadedBestand> BestandenInternal { get; } = new ObservableCollection<UploadedBestand>();

        internal BerichtBase()
        {
        }

        internal BerichtBase(BerichtBase source)
        {
            EntityExtension.CopyProperties(source, this, true);
        }

        [JsonProperty(PropertyName = "onderwerp")]
        public string Onderwerp
        {
            get => bku;
            internal set
            {
                if (string.Equals(bku, value, StringComparison.Ordinal)) return;
                bku = value;
                OnPropertyChanged(nameof(Onderwerp));
            }
        }

        [JsonProperty(PropertyName = "afzender")]
        public Afzender Afzender
        {
            get => bkv;
            internal set
            {
                // The static object.Equals treats two nulls as equal and otherwise uses the type's
                // own Equals, so a null on either side does not throw.
                if (Equals(bkv, value)) return;
                bkv = value;
                OnPropertyChanged(nameof(FirstContact));
                OnPropertyChanged(nameof(DisplayContacts));
                OnPropertyChanged(nameof(Afzender));
            }
        }

        [JsonIgnore]
        public ReadOnlyObservableCollection<Contact> Ontvangers => new ReadOnlyObservableCollection<Contact>(OntvangersInternal);

        [JsonIgnore]
        public ReadOnlyObservableCollection<Bijlage> Bijlagen => new ReadOnlyObservableCollection<Bijlage>(BijlagenInternal);

        [JsonIgnore]
        public ReadOnlyObservableCollection<UploadedBestand> Bestanden => new ReadOnlyObservableCollection<UploadedBestand>(BestandenInternal);

        [JsonProperty(PropertyName = "heeftPrioriteit")]
        public bool HeeftPrioriteit
        {
            get => bkw;
            internal set
            {
                if (bkw == value) return;
                bkw = value;
                OnPropertyChanged(nameof(HeeftPrioriteit));
            }
        }

        [JsonProperty(PropertyName = "heeftBijlagen")]
        public bool HeeftBijlagen
        {
            get => bkx;
            internal set
            {
                if (bkx == value) return;
                bkx = value;
                OnPropertyChanged(nameof(HeeftBijlagen));
            }
        }

        [JsonProperty(PropertyName = "isGelezen")]
        public bool IsGelezen
        {
            get => bky;
            internal set
            {
                if (bky == value) return;
                bky = value;
                OnPropertyChanged(nameof(IsGelezen));
            }
        }

        [JsonProperty(PropertyName = "verzondenOp")]
        public DateTime VerzondenOp
        {
            get => bkz;
            internal set
            {
                if (DateTime.Equals(bkz, value)) return;
                bkz = value;
                OnPropertyChanged(nameof(VerzondenOp));
            }
        }

        [JsonProperty(PropertyName = "links")]
        public BerichtLinks Links
        {
            get => bla;
            internal set
            {
                if (Equals(bla, value)) return;
                bla = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        /// <summary>
        /// If MapId is not VerzondenMapId, this returns the sender. Otherwise it returns the first
        /// recipient, or null when there are none: with MapId 2 and no recipients the result is
        /// null.
        /// </summary>
        [JsonIgnore]
        public IContact FirstContact => MapId != VerzondenMapId ? (IContact)Afzender : Ontvangers.FirstOrDefault();

        /// <summary>
        /// With MapId 2 and recipients named "A" and "B" this yields "A; B", and an empty list
        /// yields "". For any other map it reads Afzender.Naam, so Afzender must be set first.
        /// </summary>
        [JsonIgnore]
        public string DisplayContacts => MapId == VerzondenMapId ? string.Join("; ", Ontvangers.Select(o => o.Weergavenaam)) : Afzender.Naam;

        /// <summary>
        /// False when there are no recipients. No notification is raised when recipients change, so
        /// bindings have to re-read it.
        /// </summary>
        [JsonIgnore]
        public bool IsAanOuder => Ontvangers.Any(o => o.IsAanOuder);

        /// <summary>
        /// Internal, yet written to and read from JSON as "mapId" because of the explicit
        /// JsonProperty attribute.
        /// </summary>
        [JsonProperty(PropertyName = "mapId")]
        internal int MapId
        {
            get => blb;
            set
            {
                if (blb == value) return;
                blb = value;
                OnPropertyChanged(nameof(FirstContact));
                OnPropertyChanged(nameof(DisplayContacts));
                OnPropertyChanged(nameof(MapId));
            }
        }

        /// <summary>
        /// Copies through the copy constructor, and the result is always a BerichtBase, whatever
        /// the runtime type of this object.
        /// </summary>
        public override object Clone() => new BerichtBase(this);

        /// <summary>
        /// Negated so that newer messages sort first. With this at 10:00 and the other at 09:00,
        /// DateTime.CompareTo gives 1, which becomes -1, so this message comes first. The argument
        /// must be a Bericht, or the cast throws.
        /// </summary>
        public override int CompareTo(object obj) => -VerzondenOp.CompareTo(((Bericht)obj).VerzondenOp);
    }
}
