/*
 * Groups the redenen of one RedenType together with an active flag and a link table, as read from
 * JSON. The JSON list is filled into RedenenInternal, and callers see it only through the
 * read-only Redenen wrapper.
 */
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace DravaRel.Models.Entities.Agenda.Verantwoordingen
{
    public class TypeEntry : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RedenType bpz;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool bqa;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, Link> bqb;

        #region Constructors
        internal TypeEntry()
        {

        }

        protected TypeEntry(TypeEntry source)
        {
            source.CopyProperties(this, true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The property is get-only and already initialised, so Newtonsoft.Json adds the
        /// deserialized redenen to this existing collection. The attribute lets it bind although
        /// the property is internal.
        /// </summary>
        [JsonProperty(PropertyName = "redenen")]
        internal ObservableCollection<Reden> RedenenInternal
        {
            get;
        } = new ObservableCollection<Reden>();


        [JsonProperty(PropertyName = "type")]
        public RedenType Type
        {
            get => bpz;
            internal set
            {
                if (bpz == value)
                    return;

                bpz = value;
                OnPropertyChanged(nameof(Type));
            }
        }


        /// <summary>
        /// Returns a new wrapper on every access. Each wrapper shows the same live RedenenInternal
        /// contents and passes on its change events.
        /// </summary>
        public ReadOnlyObservableCollection<Reden> Redenen => new ReadOnlyObservableCollection<Reden>(RedenenInternal);


        [JsonProperty(PropertyName = "isActief")]
        public bool IsActief
        {
            get => bqa;
            internal set
            {
                if (bqa == value)
                    return;

                bqa = value;
                OnPropertyChanged(nameof(IsActief));
            }
        }


        [JsonProperty(PropertyName = "links")]
        public Dictionary<string, Link> Links
        {
            get => bqb;
            internal set
            {
                // Dictionary does not override Equals, so this is a reference check: a new
                // dictionary with equal entries still counts as a change.
                if (Equals(Links, value))
                    return;

                bqb = value;
                OnPropertyChanged(nameof(Links));
            }
        }
        #endregion

        public override object Clone()
        {
            return new TypeEntry(this);
        }
    }
}
