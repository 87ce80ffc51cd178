/*
 * Group entity with a Code, a description and self links, ordered by ordinal Code and then by Id.
 * CompareTo, Equals and GetHashCode are overridden together, so equality follows that ordering
 * instead of the base type-and-hash check. Setters skip values that are equal under ordinal
 * comparison.
 */
using System;
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Schoolstructuur
{
    public class Groep : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelfLinks links = new SelfLinks();

        internal Groep()
        {
        }

        protected Groep(Groep source)
        {
            source.CopyProperties(this);
        }

        [JsonProperty(PropertyName = "Code")]
        public string Code
        {
            get => code;
            internal set
            {
                if(string.Equals(code, value, StringComparison.Ordinal))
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
                if(string.Equals(omschrijving, value, StringComparison.Ordinal))
                    return;

                omschrijving = value; 
                OnPropertyChanged();
            }
        }

        public SelfLinks Links
        {
            get => links;
            internal set
            {
                if(links == value)
                    return;

                links = value;
                OnPropertyChanged();
            }
        }

        #region Cloning

        public override object Clone() => new Groep(this);

        #endregion

        #region Comparing

        /// <summary>
        /// A non-Groep or null argument yields -1. Ordinal comparison orders by character code, so
        /// "B" sorts before "a"; when the codes match, the Id decides, so codes "7A" and "7A" with
        /// Ids 3 and 5 give a negative result.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is Groep groep && obj != null)
            {
                var result = string.Compare(Code, groep.Code, StringComparison.Ordinal);

                if (result == 0)
                    result = base.CompareTo(obj);

                return result;
            }

            return -1;
        }

        /// <summary>
        /// Zero from CompareTo needs a matching Code and Id, so an object of a Groep subclass can
        /// also compare equal.
        /// </summary>
        public override bool Equals(object obj) => CompareTo(obj) == 0;

        /// <summary>
        /// Requires a non-null Code, which is dereferenced directly; the base part adds Id and
        /// runtime type.
        /// </summary>
        public override int GetHashCode() => (Code.GetHashCode() * HashPrime) ^ base.GetHashCode();

        #endregion
    }
}
