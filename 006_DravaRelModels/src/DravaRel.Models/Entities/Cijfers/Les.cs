/*
 * Holds a Les made of a Vak, a Groep and a Lesperiode, plus a DisplayValue built from the first
 * two. The Vak and Groep setters also raise DisplayValue because it is computed from them, while
 * Lesperiode does not feed it and raises only itself. Setters are internal and skip unchanged
 * values, and Clone copies through the copy constructor.
 */
using System.Diagnostics;
using System.Linq;
using DravaRel.Models.Entities.Schoolstructuur;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Les : EntityBase
    {
        #region Properties

        #region Private

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Vak vak;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Groep groep;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Lesperiode lesperiode;

        #endregion

        #region Public

        [JsonProperty(PropertyName = "vak")]
        public Vak Vak
        {
            get => vak;
            internal set
            {
                if (Equals(vak, value)) return;
                vak = value;
                OnPropertyChanged(nameof(DisplayValue));
                OnPropertyChanged(nameof(Vak));
            }
        }

        [JsonProperty(PropertyName = "groep")]
        public Groep Groep
        {
            get => groep;
            internal set
            {
                if (Equals(groep, value)) return;
                groep = value;
                OnPropertyChanged(nameof(DisplayValue));
                OnPropertyChanged(nameof(Groep));
            }
        }

        [JsonProperty(PropertyName = "lesperiode")]
        public Lesperiode Lesperiode
        {
            get => lesperiode;
            internal set
            {
                if (Equals(lesperiode, value)) return;
                lesperiode = value;
                OnPropertyChanged(nameof(Lesperiode));
            }
        }

        [JsonIgnore]
        public string DisplayValue
        {
            // Joins the non-null parts with " - ". Code "4A" and Omschrijving "Bio" give "4A -
            // Bio"; a null Groep gives just "Bio", and both null give "". Only null is dropped, so
            // an empty Code with "Bio" yields " - Bio".
            get => string.Join(" - ",
                new[] {Groep?.Code, Vak?.Omschrijving}.Where(x => x != null));
        }

        #endregion

        #endregion

        #region Constructors

        internal Les()
        {
        }

        protected Les(Les source)
        {
            // CopyProperties copies source's state onto the new instance for Clone.
            source.CopyProperties(this, true);
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new Les(this);
        }

        #endregion
    }
}
