/*
 * Holds one terugkom-maatregel entry as an EntityBase read from JSON: its start and end time, a
 * remark and the Maatregel it belongs to. Each public property is backed by a private field. Its
 * internal setter does nothing when the value is unchanged; otherwise it stores the value and
 * calls OnPropertyChanged with the property's name. Clone builds a new instance through the copy
 * constructor.
 */
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Diagnostics;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Terugkom-Maatregel entity
    /// </summary>
    public class Terugkommaatregel : EntityBase
    {
        /// <summary>
        /// Time the terugkom-maatregel starts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime bph;

        /// <summary>
        /// Time the terugkom-maatregel ends.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime bpi;

        /// <summary>
        /// Remark for terugkom-maatregel.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bpj;

        /// <summary>
        /// Associated maatregel.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Maatregel bpk;

        #region Constructors
        internal Terugkommaatregel()
        {

        }

        /// <summary>
        /// Copy constructor used by Clone. It hands the work to the CopyProperties extension,
        /// called on the source with this new instance as the target.
        /// </summary>
        internal Terugkommaatregel(Terugkommaatregel source)
        {
            source.CopyProperties(this, true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Time the terugkom-maatregel starts.
        /// </summary>
        [JsonProperty("Begin")]
        public DateTime Begin
        {
            get => bph;
            internal set
            {
                // DateTime.Equals compares ticks only, so a value with the same ticks but a
                // different Kind counts as unchanged and raises no notification.
                if (bph.Equals(value))
                    return;

                bph = value;
                OnPropertyChanged(nameof(Begin));
            }
        }


        /// <summary>
        /// Time the terugkom-maatregel ends.
        /// </summary>
        [JsonProperty("Einde")]
        public DateTime Einde
        {
            get => bpi;
            internal set
            {
                if (bpi.Equals(value))
                    return;

                bpi = value;
                OnPropertyChanged(nameof(Einde));
            }
        }


        /// <summary>
        /// Remark for terugkom-maatregel.
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving
        {
            get => bpj;
            internal set
            {
                // Ordinal comparison is case-sensitive and treats two nulls as equal, so only a
                // real change in the text is reported.
                if (string.Equals(bpj, value, StringComparison.Ordinal))
                    return;

                bpj = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }


        /// <summary>
        /// Associated maatregel.
        /// </summary>
        [JsonProperty("Maatregel")]
        public Maatregel Maatregel
        {
            get => bpk;
            internal set
            {
                // The static object.Equals accepts null on either side, so setting the value from
                // or to null needs no extra check.
                if (Equals(bpk, value))
                    return;

                bpk = value;
                OnPropertyChanged(nameof(Maatregel));
            }
        }
        #endregion

        public override object Clone() => new Terugkommaatregel(this);
    }
}
