/*
 * Study entity with code, description, order number, date range and links. The begin and einde
 * values go into the Period object, Links determines HasPerioden, and PeriodeFilter selects
 * Periode items by this Studie's Id. Setters skip equal values and notify; replacing Links also
 * notifies HasPerioden, which is derived from it.
 */
using System;
using System.Diagnostics;
using DravaRel.Utils;
using Newtonsoft.Json;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Repos.Links;

namespace DravaRel.Models.Entities.Schoolstructuur
{
    public class Studie : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int volgnummer;

        /// <summary>
        /// No initializer, so Links stays null until set; HasPerioden handles that through the
        /// null-conditional and reports false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StudieLinks links;

        /// <summary>
        /// Left out of JSON; its bounds arrive through the internal Begin and Einde properties
        /// mapped to "begin" and "einde".
        /// </summary>
        [JsonIgnore]
        public Period Period { get; } = new Period(DateTime.MinValue, DateTime.MinValue);

        internal Studie()
        {
        }

        protected Studie(Studie source)
        {
            source.CopyProperties(this);
        }

        /// <summary>
        /// A new delegate on each read that reads Id when it is called, so a filter taken early
        /// still matches the Id set later; with Id 12 it accepts a Periode whose StudieId is 12.
        /// </summary>
        [JsonIgnore]
        public Func<Periode, bool> PeriodeFilter => periode => periode.StudieId == Id;

        [JsonProperty(PropertyName = "Code")]
        public string Code
        {
            get => code;
            internal set
            {
                if (string.Equals(code, value, StringComparison.Ordinal))
                    return;

                code = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "Omschrijving")]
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

        /// <summary>
        /// False for a null Links, for a null Perioden, and for one that is empty or only
        /// whitespace.
        /// </summary>
        [JsonIgnore]
        public bool HasPerioden => !string.IsNullOrWhiteSpace(Links?.Perioden);

        [JsonProperty(PropertyName = "begin")]
        internal DateTime Begin
        {
            get => Period.Begin;
            set
            {
                if (DateTime.Equals(Begin, value))
                    return;

                Period.Begin = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "einde")]
        internal DateTime Einde
        {
            get => Period.End;
            set
            {
                if (DateTime.Equals(Einde, value))
                    return;

                Period.End = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        internal int Volgnummer
        {
            get => volgnummer;
            set
            {
                if (volgnummer == value)
                    return;

                volgnummer = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "links")]
        internal StudieLinks Links
        {
            get => links;
            set
            {
                if (links == value)
                    return;

                links = value;
                // HasPerioden is computed from Links, so bindings to it need this separate notice
                // when Links is replaced.
                OnPropertyChanged(nameof(HasPerioden));
                OnPropertyChanged();
            }
        }

        #region Cloning

        public override object Clone()
        {
            return new Studie(this);
        }

        #endregion
    }
}
