/*
 * Links one Reden to an entity id, together with a VerantwoordingLinks object whose Self link can
 * be set at construction.
 */
using DravaRel.Models.Repos.Links;
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System.Diagnostics;

namespace DravaRel.Models.Entities.Agenda.Verantwoordingen
{
    public class Verantwoording : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Reden bqc;

        /// <summary>
        /// Initialised here so the three-argument constructor can assign Links.Self without
        /// creating the object first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VerantwoordingLinks bqd = new VerantwoordingLinks();

        #region Constructors
        internal Verantwoording()
        {
        }

        internal Verantwoording(Verantwoording source)
        {
            source.CopyProperties(this, true);
        }

        internal Verantwoording(int id, Reden reden, string selfLink)
        {
            Id = id;
            Reden = reden;
            Links.Self = selfLink;
        }
        #endregion

        #region Properties
        [JsonProperty(PropertyName = "reden")]
        public Reden Reden
        {
            get => bqc;
            internal set
            {
                if (Equals(bqc, value))
                    return;

                bqc = value;
                // FormatWithIdAndCode reads Reden.Code, so it is notified along with Reden.
                OnPropertyChanged(nameof(FormatWithIdAndCode));
                OnPropertyChanged(nameof(Reden));
            }
        }

        [JsonProperty(PropertyName = "links")]
        internal VerantwoordingLinks Links
        {
            get => bqd;
            set
            {
                if (Equals(bqd, value))
                    return;

                bqd = value;
                OnPropertyChanged(nameof(Links));
            }
        }
        #endregion

        /// <summary>
        /// Requires Reden to be set. For example, Id 5 with code X gives "(id: 5 code: X)".
        /// </summary>
        internal string FormatWithIdAndCode => $"(id: {Id} code: {Reden.Code})";

        public override object Clone()
        {
            return new Verantwoording(this);
        }

        public override string ToString()
        {
            // Embeds Reden.ToString, for example "Verantwoording: R=Reden: X=Y". A null Reden
            // leaves the text after R= empty.
            return $"Verantwoording: R={Reden}";
        }
    }
}
