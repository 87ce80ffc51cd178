/*
 * Describes one reason a verantwoording can carry: a code, a RedenType and flags for geoorloofd,
 * standaard and actief, read from JSON under lower-case names. Several properties are derived from
 * Type or Code, so the setters of those two also call OnPropertyChanged for the derived names.
 * DetermineSelectionType uses IsMultiSelect to decide whether a set of redenen may be selected
 * together, and DefaultSort orders redenen by Type. Clone goes through a copy constructor that
 * calls CopyProperties.
 */
using DynamicData.Binding;
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DravaRel.Models.Entities.Agenda.Verantwoordingen
{
    public class Reden : EntityBase
    {
        /// <summary>
        /// Backing fields, in order, for Code, Type, IsGeoorloofd, IsStandaard, Omschrijving,
        /// IsActief, Volgnummer and Links.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bpm;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RedenType bpn;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bpo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bpp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bpq;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bpr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bps;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object bpt;

        #region Constructors
        internal Reden()
        {

        }

        protected Reden(Reden source)
        {
            source.CopyProperties(this, true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Builds a new comparer on each access that sorts ascending by the RedenType value.
        /// </summary>
        public static IComparer<Reden> DefaultSort => SortExpressionComparer<Reden>.Ascending(r => r.Type);


        [JsonProperty(PropertyName = "code")]
        public string Code
        {
            get => bpm;
            internal set
            {
                if (string.Equals(bpm, value, StringComparison.Ordinal))
                    return;

                bpm = value;
                // KorteOmschrijving falls back to Code for types without a fixed abbreviation, so
                // a change of code can change it too.
                OnPropertyChanged(nameof(KorteOmschrijving));
                OnPropertyChanged(nameof(Code));
            }
        }


        [JsonProperty(PropertyName = "type")]
        public RedenType Type
        {
            get => bpn;
            internal set
            {
                if (bpn == value)
                    return;

                bpn = value;
                // IsMultiSelect, IsAfwezig and KorteOmschrijving all read Type, so each is
                // notified here.
                OnPropertyChanged(nameof(IsMultiSelect));
                OnPropertyChanged(nameof(IsAfwezig));
                OnPropertyChanged(nameof(KorteOmschrijving));
                OnPropertyChanged(nameof(Type));
            }
        }


        [JsonProperty(PropertyName = "isGeoorloofd")]
        public bool IsGeoorloofd
        {
            get => bpo;
            internal set
            {
                if (bpo == value)
                    return;

                bpo = value;
                OnPropertyChanged(nameof(IsGeoorloofd));
            }
        }

        [JsonProperty(PropertyName = "isStandaard")]
        public bool IsStandaard
        {
            get => bpp;
            internal set
            {
                if (bpp == value)
                    return;

                bpp = value;
                OnPropertyChanged(nameof(IsStandaard));
            }
        }

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving
        {
            get => bpq;
            internal set
            {
                if (string.Equals(bpq, value, StringComparison.Ordinal))
                    return;

                bpq = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }

        [JsonProperty(PropertyName = "isActief")]
        public bool IsActief
        {
            get => bpr;
            internal set
            {
                if (bpr == value)
                    return;

                bpr = value;
                OnPropertyChanged(nameof(IsActief));
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public string Volgnummer
        {
            get => bps;
            internal set
            {
                if (string.Equals(bps, value, StringComparison.Ordinal))
                    return;

                bps = value;
                OnPropertyChanged(nameof(Volgnummer));
            }
        }


        /// <summary>
        /// With an object-typed property, Newtonsoft.Json stores a JToken, such as a JObject, for a
        /// structured JSON value.
        /// </summary>
        [JsonProperty(PropertyName = "links")]
        public object Links
        {
            get => bpt;
            internal set
            {
                if (Equals(bpt, value))
                    return;

                bpt = value;
                OnPropertyChanged(nameof(Links));
            }
        }


        /// <summary>
        /// False only for Absent and Vrijstelling; every other type, Ziek included, can be combined
        /// with others.
        /// </summary>
        [JsonIgnore]
        public bool IsMultiSelect => Type != RedenType.Absent && Type != RedenType.Vrijstelling;

        /// <summary>
        /// Ziek counts as afwezig here while it stays multi-selectable. For example, Ziek gives
        /// IsAfwezig true and IsMultiSelect true.
        /// </summary>
        [JsonIgnore]
        public bool IsAfwezig => Type == RedenType.Absent || Type == RedenType.Vrijstelling || Type == RedenType.Ziek;


        [JsonIgnore]
        public string KorteOmschrijving
        {
            get
            {
                // Returns fixed two-letter abbreviations for five types, empty text for
                // Vrijstelling and Ziek, and Code for any other type. For example, Type TeLaat
                // gives "TL" whatever Code holds.
                switch (Type)
                {
                    case RedenType.Absent: return "AB";
                    case RedenType.MateriaalVergeten: return "MV";
                    case RedenType.HuiswerkVergeten: return "HV";
                    case RedenType.TeLaat: return "TL";
                    case RedenType.Uitgestuurd: return "UI";
                    case RedenType.Vrijstelling:
                    case RedenType.Ziek:
                        return string.Empty;
                    default:
                        return Code;
                }
            }
        }
        #endregion


        /// <summary>
        /// Bepaal het type selectie op basis van de opgegeven redenen.
        /// </summary>
        /// <param name="redenen">De redenen.</param>
        /// <returns>SelectieType</returns>
        /// <exception cref="ArgumentException">
        /// When one or more redenen are not multi-selectable.
        /// </exception>
        public static SelectionType DetermineSelectionType(IEnumerable<Reden> redenen)
        {
            // A null sequence makes Count throw ArgumentNullException before any case is chosen.
            switch (redenen.Count())
            {
                case 0:
                    return SelectionType.NoSelection;

                // A single reden is never an error. For example, one Absent gives Single and one
                // TeLaat gives Multi.
                case 1:
                {
                    Reden reden = redenen.First();
                    return reden.IsMultiSelect
                        ? SelectionType.Multi
                        : SelectionType.Single;
                }

                default:
                {
                    // Two or more redenen are allowed only when each is multi-selectable. For
                    // example, TeLaat with HuiswerkVergeten gives Multi, but TeLaat with Absent
                    // throws.
                    if (redenen.Any(r => !r.IsMultiSelect))
                        throw new ArgumentException("Cannot select multiple single select redenen.", nameof(redenen));

                    return SelectionType.Multi;
                }
            }
        }


        public override object Clone()
        {
            // Uses the protected copy constructor, which calls CopyProperties with this new
            // instance as the target.
            return new Reden(this);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // For example, Code "X" and Omschrijving "Y" give "Reden: X=Y".
            // Verantwoording.ToString embeds this text.
            return $"Reden: {Code}={Omschrijving}";
        }
    }
}
