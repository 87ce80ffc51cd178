/*
 * Holds one student's result as a change-notifying entity: a text value, an optional numeric
 * grade, and flags for exemption, a required retake and whether it counts, all serialized through
 * [JsonProperty]. Each setter returns early on an unchanged value, so OnPropertyChanged fires only
 * on a real change. Identity rests on LeerlingId alone: CompareTo, Equals and GetHashCode all read
 * it, so two results for the same student compare equal whatever their grades or flags.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Resultaat : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string waarde;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? cijfer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isVrijstelling;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool moetInhalen;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int leerlingId;
        /// <summary>
        /// Starts true, so a result counts unless a setter or a JSON payload sets it false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool teltMee = true;

        internal Resultaat()
        { }

        protected Resultaat(Resultaat source)
        {
            // Clone builds its copy through this constructor, handing the field copy to
            // CopyProperties with private members included.
            source.CopyProperties<Resultaat>(this, copyPrivateProperties: true);
        }

        [JsonProperty]
        public string Waarde
        {
            get => this.waarde;
            internal set
            {
                if (string.Equals(this.waarde, value, StringComparison.Ordinal)) return;
                
                this.waarde = value;
                this.OnPropertyChanged(nameof(Waarde));
            }
        }

        [JsonProperty]
        public double? CijferGetal
        {
            get => this.cijfer;
            internal set
            {
                // With nullable arguments this resolves to the static object.Equals, so null to
                // null counts as unchanged and null to a number counts as a change.
                if (double.Equals(this.CijferGetal, value)) return;
                
                this.cijfer = value;
                this.OnPropertyChanged(nameof(CijferGetal));
            }
        }

        [JsonProperty]
        public bool IsVrijstelling
        {
            get => this.isVrijstelling;
            internal set
            {
                if (this.isVrijstelling == value) return;
                
                this.isVrijstelling = value;
                this.OnPropertyChanged(nameof(IsVrijstelling));
            }
        }

        [JsonProperty]
        public bool MoetInhalen
        {
            get => this.moetInhalen;
            internal set
            {
                if (this.moetInhalen == value) return;
                
                this.moetInhalen = value;
                this.OnPropertyChanged(nameof(MoetInhalen));
            }
        }

        [JsonProperty]
        public bool TeltMee
        {
            get => this.teltMee;
            internal set
            {
                if (this.teltMee == value) return;
                
                this.teltMee = value;
                this.OnPropertyChanged(nameof(TeltMee));
            }
        }

        [JsonProperty]
        internal int LeerlingId
        {
            get => this.leerlingId;
            set
            {
                if (this.leerlingId == value) return;

                this.leerlingId = value;
                this.OnPropertyChanged(nameof(LeerlingId));
            }
        }

        [JsonProperty]
        [Obsolete("Renamed to IsVrijstelling")]
        internal bool HeeftVrijstelling
        {
            // Write-only JSON entry point: a payload that carries this key lands in IsVrijstelling
            // and raises that property's notification.
            set => this.IsVrijstelling = value;
        }

        /// <summary>
        /// Matches on id only; a null leerling throws before any comparison is made.
        /// </summary>
        public bool IsFor(Leerling leerling) => leerling.Id == this.LeerlingId;
        
        public override object Clone() => new Resultaat(this);

        public override int CompareTo(object obj)
        {
            // Orders by LeerlingId, e.g. ids 3 and 7 give -1; anything that is not a Resultaat,
            // null included, also yields -1.
            if (obj is Resultaat otherResultaat && obj != null) {
                return this.LeerlingId.CompareTo(otherResultaat.LeerlingId);
            }
            return -1;
        }

        public override bool Equals(object obj) => this.CompareTo(obj) == 0;

        public override int GetHashCode() {
            unchecked {
                // Unchecked lets the product wrap instead of throwing on overflow; XOR with the
                // runtime type's hash keeps equal results of one type on the same hash.
                return (this.LeerlingId * EntityBase.HashPrime) ^ GetType().GetHashCode();
            }
        }
    }
}
