/*
 * Lesson-period entity with an order number, code, long and short description, and begin and einde
 * dates. Setters ignore a value equal to the current one (strings by ordinal comparison) and
 * otherwise notify. Einde is stored as read, while End exposes it through EndOfDay, so setting
 * Einde notifies both names. Clone copies through the protected constructor and CopyProperties.
 */
using System;
using System.Diagnostics;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Schoolstructuur
{
    public class Lesperiode : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int volgnummer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string korteOmschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime begin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime einde;

        internal Lesperiode()
        {
        }

        /// <summary>
        /// Fills the new instance from source with CopyProperties; Clone calls this.
        /// </summary>
        protected Lesperiode(Lesperiode source)
        {
            source.CopyProperties(this);
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public int Volgnummer
        {
            get => volgnummer;
            internal set
            {
                if (volgnummer == value)
                    return;

                volgnummer = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "code")]
        public string Code
        {
            get => code;
            internal set
            {
                // Ordinal comparison treats "P1" and "p1" as different, so a change of case alone
                // still updates and notifies; null to null does nothing.
                if (string.Equals(code, value, StringComparison.Ordinal))
                    return;

                code = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving
        {
            get => omschrijving;
            internal set
            {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal))
                    return;

                omschrijving = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "korteOmschrijving")]
        public string KorteOmschrijving
        {
            get => korteOmschrijving;
            internal set
            {
                if (string.Equals(korteOmschrijving, value, StringComparison.Ordinal))
                    return;

                korteOmschrijving = value;
                OnPropertyChanged();
            }
        }
            
        [JsonProperty(PropertyName = "begin")]
        public DateTime Begin
        {
            get => begin;
            internal set
            {
                // DateTime.Equals compares ticks only, so the same clock value with a different
                // Kind counts as equal and is not stored.
                if (DateTime.Equals(begin, value))
                    return;

                begin = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed from Einde on each read, with no field of its own and no JSON output; only
        /// Einde is written, as "einde".
        /// </summary>
        [JsonIgnore]
        public DateTime End => Einde.EndOfDay();

        [JsonProperty(PropertyName = "einde")]
        internal DateTime Einde
        {
            get => einde;
            set
            {
                if (DateTime.Equals(einde, value))
                    return;

                einde = value;
                // End has no setter, so without this extra notice, bound views would keep showing
                // the old End after Einde changes.
                OnPropertyChanged(nameof(End));
                OnPropertyChanged();
            }
        }

        #region Cloning

        public override object Clone()
        {
            return new Lesperiode(this);
        }

        #endregion
    }
}
