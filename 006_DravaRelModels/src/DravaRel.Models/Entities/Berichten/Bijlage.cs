/*
 * Attachment model whose metadata comes from JSON, plus client-only state that is excluded from
 * JSON: Thumb and IsDownloaded. As in the other entities, every internal setter skips equal values
 * and raises a notification only when something changes. Thumb also raises a notification for the
 * derived HasThumb.
 */
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DravaRel.Models.Entities.Berichten
{
    public class Bijlage : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string blm;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string bln;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        long blo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? blp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime? blq;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BijlageContentStatus blr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        byte[] bls;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool blt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BijlageLinks blu;

        internal Bijlage()
        {
        }

        /// <summary>
        /// Copies the source's property values into the new instance through
        /// EntityExtension.CopyProperties, which Clone relies on.
        /// </summary>
        internal Bijlage(Bijlage source)
        {
            EntityExtension.CopyProperties(source, this, true);
        }

        [JsonProperty("naam")]
        public string Naam
        {
            get => blm;
            internal set
            {
                if (string.Equals(blm, value, StringComparison.Ordinal)) return;
                blm = value;
                OnPropertyChanged(nameof(Naam));
            }
        }

        [JsonProperty("contentType")]
        public string ContentType
        {
            get => bln;
            internal set
            {
                if (string.Equals(bln, value, StringComparison.Ordinal)) return;
                bln = value;
                OnPropertyChanged(nameof(ContentType));
            }
        }

        [JsonProperty("grootte")]
        public long Grootte
        {
            get => blo;
            internal set
            {
                if (blo == value) return;
                blo = value;
                OnPropertyChanged(nameof(Grootte));
            }
        }

        [JsonProperty("aangemaaktOp")]
        public DateTime? AangemaaktOp
        {
            get => blp;
            internal set
            {
                // Both arguments are nullable, so this binds to object.Equals. Two nulls count as
                // equal, null against a date does not, and two dates compare by ticks regardless
                // of their Kind.
                if (DateTime.Equals(AangemaaktOp, value)) return;
                blp = value;
                OnPropertyChanged(nameof(AangemaaktOp));
            }
        }

        [JsonProperty("gewijzigdOp")]
        public DateTime? GewijzigdOp
        {
            get => blq;
            internal set
            {
                if (DateTime.Equals(GewijzigdOp, value)) return;
                blq = value;
                OnPropertyChanged(nameof(GewijzigdOp));
            }
        }

        /// <summary>
        /// Unlike the other keys, this one starts with a capital letter, so serialization writes
        /// "Status".
        /// </summary>
        [JsonProperty("Status")]
        public BijlageContentStatus Status
        {
            get => blr;
            internal set
            {
                if (blr == value) return;
                blr = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        [ExternalData, JsonIgnore]
        public byte[] Thumb
        {
            get => bls;
            internal set
            {
                // Reference comparison for arrays, so an equal-content array still counts as a
                // change.
                if (Equals(Thumb, value)) return;
                bls = value;
                OnPropertyChanged(nameof(HasThumb));
                OnPropertyChanged(nameof(Thumb));
            }
        }

        [JsonIgnore]
        public bool HasThumb => Thumb != null;

        /// <summary>
        /// A local flag, never read from or written to JSON, that must be set by the assembly's own
        /// code.
        /// </summary>
        [ExternalData, JsonIgnore]
        public bool IsDownloaded
        {
            get => blt;
            internal set
            {
                if (blt == value) return;
                blt = value;
                OnPropertyChanged(nameof(IsDownloaded));
            }
        }


        [JsonProperty(PropertyName = "links")]
        public BijlageLinks Links
        {
            get => blu;
            internal set
            {
                if (Equals(blu, value)) return;
                blu = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        public override object Clone() => new Bijlage(this);
    }
}
