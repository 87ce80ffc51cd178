/*
 * Shared base for tests: dates, publication state, status, type, title, parent id, sequence
 * number, retake flag and links, plus collections of subjects, groups, participants, couplings and
 * retakes. Each collection is an internal ObservableCollection exposed through a read-only
 * wrapper; only vakken and groepen are serialized, the other three are JsonIgnore and
 * ExternalData. Setters skip unchanged values and also announce the derived properties that read
 * them, such as IsInThePast, CanWijzigKolommen, SoortOmschrijving and HasTheSameBovenliggendeId.
 * CheckKoppelingStatus inspects the couplings to pick one of three caller-supplied projections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils.Services;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public abstract class ToetsBase : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime aangemaaktOp;
        /// <summary>
        /// Defaults to the moment of construction taken from AppDateTime, so a new test is
        /// scheduled for now until AfnameOp is set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime afnameOp = AppDateTime.Now;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isGepubliceerd;
        /// <summary>
        /// Starts as an empty instance rather than null, so Status can be read before any payload
        /// arrives.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ToetsStatus status = new ToetsStatus();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ToetsType type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string titel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? bovenliggendeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? volgnummer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isHerkansbaar;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ToetsLinks links = new ToetsLinks();

        /// <summary>
        /// Get-only, so Json.NET fills this existing collection during deserialization instead of
        /// assigning a new one; the instance never changes.
        /// </summary>
        [JsonProperty(PropertyName = "vakken")]
        internal ObservableCollection<Vak> VakkenInternal { get; } = new ObservableCollection<Vak>();

        [JsonProperty(PropertyName = "groepen")]
        internal ObservableCollection<Groep> GroepenInternal { get; } = new ObservableCollection<Groep>();

        [JsonIgnore, ExternalData]
        internal ObservableCollectionExtended<ToetsDeelnemer> DeelnemersInternal { get; } = new ObservableCollectionExtended<ToetsDeelnemer>();

        [JsonIgnore, ExternalData]
        internal ObservableCollection<Koppeling> KoppelingenInternal { get; } = new ObservableCollection<Koppeling>();
        [JsonIgnore, ExternalData]
        internal ObservableCollection<GerelateerdeToets> HerkansingenInternal { get; } = new ObservableCollection<GerelateerdeToets>();

        internal ToetsBase()
        { }

        [JsonProperty(PropertyName = "aangemaaktOp")]
        public DateTime AangemaaktOp
        {
            get => this.aangemaaktOp;
            internal set
            {
                if (DateTime.Equals(this.aangemaaktOp, value)) return;
                
                this.aangemaaktOp = value;
                this.OnPropertyChanged(nameof(AangemaaktOp));
            }
        }
        
        /// <summary>
        /// Each read makes a new read-only wrapper over the same internal collection; changes show
        /// through, but wrappers from separate reads are distinct objects.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<Vak> Vakken => new ReadOnlyObservableCollection<Vak>(this.VakkenInternal);
        [JsonIgnore]
        public ReadOnlyObservableCollection<Groep> Groepen => new ReadOnlyObservableCollection<Groep>(this.GroepenInternal);
        [JsonIgnore]
        public ReadOnlyObservableCollection<Koppeling> Koppelingen => new ReadOnlyObservableCollection<Koppeling>(this.KoppelingenInternal);
        [JsonIgnore]
        public ReadOnlyObservableCollection<ToetsDeelnemer> Deelnemers => new ReadOnlyObservableCollection<ToetsDeelnemer>(this.DeelnemersInternal);
        [JsonIgnore]
        public ReadOnlyObservableCollection<GerelateerdeToets> Herkansingen => new ReadOnlyObservableCollection<GerelateerdeToets>(this.HerkansingenInternal);

        /// <summary>
        /// Each read builds a new live pipeline: couplings keyed by Id, every coupling's
        /// Studievak.Studie followed as it changes, emitted studies keyed by their Id and reduced
        /// to distinct values, so two couplings pointing to one Studie yield a single entry.
        /// </summary>
        [JsonIgnore]
        public IObservableCache<Studie, Studie> Studies => this.Koppelingen.ToObservableChangeSet(k => k.Id)
            .MergeMany(koppeling => koppeling.Studievak.WhenValueChanged(sv => sv.Studie))
            .ToObservableChangeSet(s => s.Id)
            .DistinctValues(studie => studie)
            .AsObservableCache();

        [JsonProperty(PropertyName = "afnameOp")]
        public DateTime AfnameOp
        {
            get => this.afnameOp;
            internal set
            {
                if (DateTime.Equals(this.afnameOp, value)) return;
                
                this.afnameOp = value;
                // IsInThePast reads AfnameOp, so it is announced with it.
                this.OnPropertyChanged(nameof(IsInThePast));
                this.OnPropertyChanged(nameof(AfnameOp));
            }
        }

        [JsonProperty(PropertyName = "isGepubliceerd")]
        public bool IsGepubliceerd
        {
            get => this.isGepubliceerd;
            internal set
            {
                if (this.isGepubliceerd == value) return;
                
                this.isGepubliceerd = value;
                // CanWijzigKolommen reads both IsGepubliceerd and Volgnummer, so both setters
                // raise it.
                this.OnPropertyChanged(nameof(CanWijzigKolommen));
                this.OnPropertyChanged(nameof(IsGepubliceerd));
            }
        }

        [JsonProperty(PropertyName = "status")]
        public ToetsStatus Status
        {
            get => this.status;
            internal set
            {
                if (Equals(this.status, value)) return;
                
                this.status = value;
                this.OnPropertyChanged(nameof(Status));
            }
        }

        [JsonProperty(PropertyName = "type")]
        public ToetsType Type
        {
            get => this.type;
            internal set
            {
                if (this.type == value) return;
                
                this.type = value;
                this.OnPropertyChanged(nameof(SoortOmschrijving));
                this.OnPropertyChanged(nameof(Type));
            }
        }

        [JsonProperty(PropertyName = "titel")]
        public string Titel
        {
            get => this.titel;
            internal set
            {
                if (string.Equals(this.titel, value, StringComparison.Ordinal)) return;
                
                this.titel = value;
                this.OnPropertyChanged(nameof(Titel));
            }
        }

        [JsonProperty(PropertyName = "bovenliggendeId")]
        public int? BovenliggendeId
        {
            get => this.bovenliggendeId;
            internal set
            {
                // The int? arguments route to object.Equals, so null to null counts as unchanged.
                if (int.Equals(this.bovenliggendeId, value)) return;
                
                this.bovenliggendeId = value;
                // The HasTheSameBovenliggendeId predicate closes over this value, so bindings are
                // told to fetch a fresh one.
                this.OnPropertyChanged(nameof(HasTheSameBovenliggendeId));
                this.OnPropertyChanged(nameof(BovenliggendeId));
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public int? Volgnummer
        {
            get => this.volgnummer;
            internal set
            {
                if (int.Equals(this.volgnummer, value)) return;
                
                this.volgnummer = value;
                this.OnPropertyChanged(nameof(CanWijzigKolommen));
                this.OnPropertyChanged(nameof(Volgnummer));
            }
        }

        [JsonProperty(PropertyName = "isHerkansbaar")]
        public bool IsHerkansbaar
        {
            get => this.isHerkansbaar;
            internal set
            {
                if (this.isHerkansbaar == value) return;

                this.isHerkansbaar = value;
                this.OnPropertyChanged(nameof(IsHerkansbaar));
            }
        }

        [JsonIgnore]
        public string SoortOmschrijving
        {
            get
            {
                // Maps the four known types to their labels; any other value yields an empty
                // string.
                return this.Type switch{
                    ToetsType.Proefwerk => "Proefwerk",
                    ToetsType.SchriftelijkeOverhoring => "SO",
                    ToetsType.Tentamen => "Tentamen",
                    ToetsType.MondelingeOverhoring => "MO",
                    _ => string.Empty
                };
            }
        }

        [JsonIgnore]
        public string GroepenOmschrijving => string.Join(", ", this.GroepenInternal.Select(g => g.Code));

        /// <summary>
        /// Falls back to Omschrijving only when Code is exactly empty; e.g. codes "A" and "" with
        /// description "B" give "A, B".
        /// </summary>
        [JsonIgnore]
        public string VakkenCodes => string.Join(", ", this.VakkenInternal.Select(v => v.Code != string.Empty ? v.Code : v.Omschrijving));

        /// <summary>
        /// Mirror of VakkenCodes: Code is used only when Omschrijving is exactly empty.
        /// </summary>
        [JsonIgnore]
        public string VakkenOmschrijving => string.Join(", ", this.VakkenInternal.Select(v => v.Omschrijving != string.Empty ? v.Omschrijving : v.Code));

        /// <summary>
        /// Predicate for finding siblings: true for another test with the same non-null
        /// BovenliggendeId and a different Id; e.g. with parent 5 and Id 10 here, parent 5 with Id
        /// 11 matches but Id 10 does not, and a null parent matches nothing.
        /// </summary>
        [JsonIgnore]
        public Func<Toets, bool> HasTheSameBovenliggendeId => other => this.BovenliggendeId != null
                                                                       && other.BovenliggendeId == this.BovenliggendeId
                                                                       && other.Id != this.Id;

        /// <summary>
        /// Columns may change only while unpublished and without a Volgnummer.
        /// </summary>
        [JsonIgnore]
        public bool CanWijzigKolommen => !this.IsGepubliceerd && this.Volgnummer == null;

        /// <summary>
        /// Compares against the date part of AfnameOp, so a test set for 14:00 today already counts
        /// as past from midnight.
        /// </summary>
        [JsonIgnore]
        public bool IsInThePast => AppDateTime.Now >= this.AfnameOp.Date;
        
        [JsonProperty(PropertyName = "links")]
        internal ToetsLinks Links
        {
            get => this.links;
            set
            {
                if (Equals(this.links, value)) return;
                
                this.links = value;
                this.OnPropertyChanged(nameof(Links));
            }
        }
        
        /// <summary>
        /// Callers supply one projection per case; the result is None when nothing usable is
        /// coupled and Some of the chosen projection otherwise.
        /// </summary>
        public Optional<T> CheckKoppelingStatus<T>(Func<IList<Koppeling>, T> gekoppeldFunc,
            Func<Koppeling, T> nietGekoppeldEnkeleStudieFunc,
            Func<IList<Koppeling>, T> nietGekoppeldMeerdereStudiesFunc)
        {
            // A coupling is usable only if its Studievak has columns and its Studie has periods;
            // with none, no projection runs at all.
            if (!this.KoppelingenInternal.Any(k => k.Studievak.HasKolommen && k.Studievak.Studie.HasPerioden))
            {
                // Toon geen gegevens as er helemaal geen studievakken zijn gekoppeld
                return Optional<T>.None;
            }

            // Splits the couplings by whether a Kolom is assigned.
            var gekoppeldeKoppelingen = this.KoppelingenInternal.Where(k => k.Kolom != null).ToList();
            var ongekoppeldeKoppelingen = this.KoppelingenInternal.Where(k => k.Kolom == null).ToList();
            
            // Order matters: a Volgnummer or no unlinked couplings wins first and passes all
            // couplings; otherwise a single coupling overall goes to the single-study function,
            // and more go to the multi-study one with only the unlinked ones. E.g. three
            // couplings, one without Kolom, no Volgnummer: the multi-study function gets a list of
            // one.
            var optionalResult = this.Volgnummer.HasValue || ongekoppeldeKoppelingen.Count == 0
                ? // herkansing of de toetskolom bestaat en alle gekoppelde studievakken hebben een kolom
                gekoppeldFunc.Invoke(this.Koppelingen)
                : (this.KoppelingenInternal.Count == 1
                    ? nietGekoppeldEnkeleStudieFunc.Invoke(ongekoppeldeKoppelingen.FirstOrDefault())
                    : nietGekoppeldMeerdereStudiesFunc.Invoke(ongekoppeldeKoppelingen));
            return Optional.Some(optionalResult);
        }
    }
}
