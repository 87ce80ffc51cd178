/*
 * Describes a Studievak belonging to a Studie, with a code, a description, a sequence number kept
 * as text and a links object, each serialized under a lower-case JSON name. Setters skip unchanged
 * values before raising OnPropertyChanged. HasKolommen is computed from Links.Kolommen, so
 * replacing Links also announces HasKolommen, and Clone copies through the protected constructor.
 */
using System;
using System.Diagnostics;
using DynamicData;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Studievak : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Studie studie;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string volgnummer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StudievakLinks links;

        internal Studievak()
        { }

        protected Studievak(Studievak source)
        {
            // Clone relies on this constructor; the Studie and Links references go to
            // CopyProperties, which decides how deep the copy reaches.
            source.CopyProperties<Studievak>(this, copyPrivateProperties: true);
        }

        [JsonProperty(PropertyName = "studie")]
        public Studie Studie
        {
            get => this.studie;
            internal set
            {
                // object.Equals treats the same reference, two nulls, or a match by Studie's own
                // Equals as no change.
                if (Equals(this.studie, value)) return;
                
                this.studie = value;
                this.OnPropertyChanged(nameof(Studie));
            }
        }

        [JsonProperty(PropertyName = "code")]
        public string Code
        {
            get => this.code;
            internal set
            {
                if (string.Equals(this.code, value, StringComparison.Ordinal)) return;
                
                this.code = value;
                this.OnPropertyChanged(nameof(Code));
            }
        }

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving
        {
            get => this.omschrijving;
            internal set
            {
                if (string.Equals(this.omschrijving, value, StringComparison.Ordinal)) return;
                
                this.omschrijving = value;
                this.OnPropertyChanged(nameof(Omschrijving));
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public string Volgnummer
        {
            get => this.volgnummer;
            internal set
            {
                if (string.Equals(this.volgnummer, value, StringComparison.Ordinal)) return;
                
                this.volgnummer = value;
                this.OnPropertyChanged(nameof(Volgnummer));
            }
        }

        [JsonProperty(PropertyName = "links")]
        public StudievakLinks Links
        {
            get => this.links;
            internal set
            {
                if (Equals(this.links, value)) return;
                
                this.links = value;
                // HasKolommen reads Links.Kolommen, so it must be raised whenever the Links object
                // is swapped; edits inside the existing StudievakLinks raise nothing here.
                this.OnPropertyChanged(nameof(HasKolommen));
                this.OnPropertyChanged(nameof(Links));
            }
        }

        /// <summary>
        /// Requires Links to be set, since the field starts null; true when Kolommen holds any
        /// non-whitespace text, so a value of only spaces gives false.
        /// </summary>
        [JsonIgnore]
        public bool HasKolommen => !string.IsNullOrWhiteSpace(this.Links.Kolommen);

        public override object Clone() => new Studievak(this);
    }
}
