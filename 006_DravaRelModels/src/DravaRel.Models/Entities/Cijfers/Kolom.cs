/*
 * Holds the settings of a Kolom as read from JSON: header, name, description, numbers, weight,
 * type, DeelcijferOptie, option list, grade bounds, decimal count, Vakonderdeel, Periode and the
 * count of participants with a grade. Setters are internal and skip unchanged values. A setter
 * whose value feeds a computed property also raises that property: Naam and Omschrijving refresh
 * DisplayOmschrijving, Opties refreshes IsTekstInvoeren, and AantalDeelnemersMetCijfer refreshes
 * HasBeoordelingen. IsCompatible compares two columns on text input and on their Links.Teksten,
 * and Clone copies through the copy constructor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Kolom : EntityBase
    {
        #region Properties

        #region Private

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string kop;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string naam;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int nummer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int volgnummer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double weegfactor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private KolomType type;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private KolomDeelcijferOptie deelcijferOptie;

        /// <summary>
        /// Held by reference. Items added to or removed from the current list raise no change for
        /// Opties or IsTekstInvoeren; only assigning a different list does.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<KolomOpties> opties;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int minCijfer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int maxCijfer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int aantalDecimal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string vakonderdeel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Periode periode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int aantalDeelnemersMetCijfer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CijferTeksten teksten;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? bovenliggendeId;

        /// <summary>
        /// Has no initializer, so Links stays null until it is set, for example by deserialization
        /// from "links". IsCompatible depends on it being set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private KolomLinks links;

        #endregion

        #region Public

        [JsonProperty(PropertyName = "kop")]
        public string Kop
        {
            get => kop;
            internal set
            {
                // Ordinal comparison, so a change of letter case alone counts as a change and
                // raises the event.
                if (string.Equals(kop, value, System.StringComparison.Ordinal)) return;
                kop = value;
                OnPropertyChanged(nameof(Kop));
            }
        }

        [JsonProperty(PropertyName = "naam")]
        public string Naam
        {
            get => naam;
            internal set
            {
                if (string.Equals(naam, value, System.StringComparison.Ordinal)) return;
                naam = value;
                // DisplayOmschrijving is computed from Naam and has no setter, so its change is
                // raised here as well.
                OnPropertyChanged(nameof(DisplayOmschrijving));
                OnPropertyChanged(nameof(Naam));
            }
        }

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving
        {
            get => omschrijving;
            internal set
            {
                if (string.Equals(omschrijving, value, System.StringComparison.Ordinal)) return;
                omschrijving = value;
                // Omschrijving is the second part of DisplayOmschrijving, so that property is
                // raised here too.
                OnPropertyChanged(nameof(DisplayOmschrijving));
                OnPropertyChanged(nameof(Omschrijving));
            }
        }

        [JsonProperty(PropertyName = "nummer")]
        public int Nummer
        {
            get => nummer;
            internal set
            {
                if (nummer == value) return;
                nummer = value;
                OnPropertyChanged(nameof(Nummer));
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public int Volgnummer
        {
            get => volgnummer;
            internal set
            {
                if (volgnummer == value) return;
                volgnummer = value;
                OnPropertyChanged(nameof(Volgnummer));
            }
        }

        [JsonProperty(PropertyName = "weegfactor")]
        public double Weegfactor
        {
            get => weegfactor;
            internal set
            {
                // Plain == on doubles, so any tiny difference, such as 0.5 against 0.5000001,
                // counts as a change.
                if (weegfactor == value) return;
                weegfactor = value;
                OnPropertyChanged(nameof(Weegfactor));
            }
        }

        [JsonProperty(PropertyName = "type")]
        public KolomType Type
        {
            get => type;
            internal set
            {
                if (type == value) return;
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [JsonProperty(PropertyName = "deelcijferOptie")]
        public KolomDeelcijferOptie DeelcijferOptie
        {
            get => deelcijferOptie;
            internal set
            {
                if (deelcijferOptie == value) return;
                deelcijferOptie = value;
                OnPropertyChanged(nameof(DeelcijferOptie));
            }
        }

        [JsonProperty(PropertyName = "opties")]
        public IList<KolomOpties> Opties
        {
            get => opties;
            internal set
            {
                // Compares list references, not contents. An equal but separate list still
                // replaces the old one and raises both events.
                if (Equals(Opties, value)) return;
                opties = value;
                OnPropertyChanged(nameof(IsTekstInvoeren));
                OnPropertyChanged(nameof(Opties));
            }
        }

        [JsonProperty(PropertyName = "minCijfer")]
        public int MinCijfer
        {
            get => minCijfer;
            internal set
            {
                if (minCijfer == value) return;
                minCijfer = value;
                OnPropertyChanged(nameof(MinCijfer));
            }
        }

        [JsonProperty(PropertyName = "maxCijfer")]
        public int MaxCijfer
        {
            get => maxCijfer;
            internal set
            {
                if (maxCijfer == value) return;
                maxCijfer = value;
                OnPropertyChanged(nameof(MaxCijfer));
            }
        }

        /// <summary>
        /// The JSON name is "aantalDecimalen" while the property is AantalDecimal.
        /// </summary>
        [JsonProperty(PropertyName = "aantalDecimalen")]
        public int AantalDecimal
        {
            get => aantalDecimal;
            internal set
            {
                if (aantalDecimal == value) return;
                aantalDecimal = value;
                OnPropertyChanged(nameof(AantalDecimal));
            }
        }

        [JsonProperty(PropertyName = "vakonderdeel")]
        public string Vakonderdeel
        {
            get => vakonderdeel;
            internal set
            {
                if (string.Equals(vakonderdeel, value, System.StringComparison.Ordinal)) return;
                vakonderdeel = value;
                OnPropertyChanged(nameof(Vakonderdeel));
            }
        }

        [JsonProperty(PropertyName = "periode")]
        public Periode Periode
        {
            get => periode;
            internal set
            {
                if (Equals(periode, value)) return;
                periode = value;
                OnPropertyChanged(nameof(Periode));
            }
        }

        [JsonProperty(PropertyName = "deelnemersMetCijfer")]
        public int AantalDeelnemersMetCijfer
        {
            get => aantalDeelnemersMetCijfer;
            internal set
            {
                if (aantalDeelnemersMetCijfer == value) return;
                aantalDeelnemersMetCijfer = value;
                // HasBeoordelingen is derived from this count, so its listeners are told as well.
                // A change from 3 to 5 raises it even though HasBeoordelingen stays true.
                OnPropertyChanged(nameof(HasBeoordelingen));
                OnPropertyChanged(nameof(AantalDeelnemersMetCijfer));
            }
        }

        [JsonIgnore]
        public bool HasBeoordelingen
        {
            // Any count above zero gives true: 0 gives false and 1 gives true, while a negative
            // count also gives false.
            get => AantalDeelnemersMetCijfer > 0;
        }

        [ExternalData]
        public CijferTeksten Teksten
        {
            get => teksten;
            internal set
            {
                if (Equals(teksten, value)) return;
                teksten = value;
                OnPropertyChanged(nameof(Teksten));
            }
        }

        [JsonIgnore]
        public bool IsTekstInvoeren
        {
            // Opties may be null, and comparing the bool? with true turns a null Opties into false
            // rather than a null result.
            get => Opties?.Contains(KolomOpties.TekstInvoeren) == true;
        }

        public string DisplayOmschrijving
        {
            // Plain concatenation: Naam "A" with Omschrijving "B" gives "A - B". A null
            // Omschrijving gives "A - ", because a null operand concatenates as empty.
            get => Naam + " - " + Omschrijving;
        }

        /// <summary>
        /// Internal but marked JsonProperty, so the serializer still reads and writes it. The same
        /// holds for Links below.
        /// </summary>
        [JsonProperty(PropertyName = "bovenliggendeId")]
        internal int? BovenliggendeId
        {
            get => bovenliggendeId;
            set
            {
                if (Equals(BovenliggendeId, value)) return;
                bovenliggendeId = value;
                OnPropertyChanged(nameof(BovenliggendeId));
            }
        }

        [JsonProperty(PropertyName = "links")]
        internal KolomLinks Links
        {
            get => links;
            set
            {
                if (Equals(links, value)) return;
                links = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        #endregion

        #endregion

        #region Constructors

        public Kolom()
        {
        }

        protected internal Kolom(Kolom source)
        {
            // Used by Clone. CopyProperties copies source's state onto this new instance.
            source.CopyProperties(this, true);
        }

        #endregion

        #region Methods

        #region Public

        public bool IsCompatible(Kolom kolom)
        {
            // Two columns match when both or neither allow text input and their Links.Teksten
            // compare equal with ==. The argument and both Links must be non-null, since neither
            // is checked before use.
            return kolom.IsTekstInvoeren == IsTekstInvoeren && kolom.Links.Teksten == Links.Teksten;
        }

        #endregion

        #endregion

        #region Cloning

        public override object Clone()
        {
            // Returns a new Kolom built by the copy constructor, typed as object to match the
            // overridden Clone.
            return new Kolom(this);
        }

        #endregion
    }
}
