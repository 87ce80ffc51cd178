using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using DravaRel.Models.Entities.Accounts;
using Newtonsoft.Json;
using System.Collections.Immutable;

namespace DravaRel.Models.Entities.Personen
{
    /// <summary>
    /// Student. DisplaySubtitle shows the joined class list, so a student with no classes gets an
    /// empty subtitle.
    /// </summary>
    public class Leerling : Persoon
    {
        public Leerling() { }

        internal Leerling(Leerling source)
            : this()
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stamklas _stamklas;
        [JsonProperty(PropertyName = "stamklas")]
        public Stamklas Stamklas { get => _stamklas;
            internal set
            {
                if (Equals(_stamklas, value)) return;
                _stamklas = value;
                OnPropertyChanged(nameof(Stamklas));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Rol> _rolenVanGebruiker;
        [JsonProperty(PropertyName = "rollenVanGebruiker")]
        public List<Rol> RollenVanGebruiker { get => _rolenVanGebruiker;
            internal set
            {
                // Equals on a List compares references. Assigning a new list with the same roles
                // still counts as a change.
                if (Equals(RollenVanGebruiker, value)) return;
                _rolenVanGebruiker = value;
                // GebruikerRol is computed from this list and has no setter, so its change is
                // raised here too.
                OnPropertyChanged(nameof(GebruikerRol));
                OnPropertyChanged(nameof(RollenVanGebruiker));
            }
        }

        /// <summary>
        /// Interne collectie voor Ouders. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        internal ObservableCollection<Ouder> OudersInternal { get; } = new ObservableCollection<Ouder>();

        /// <summary>
        /// Interne collectie voor Klassen. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        [JsonProperty(PropertyName = "klassen")]
        internal IList<string> KlassenInternal { get; } = new List<string>();

        /// <summary>
        /// Interne collectie voor Profielen. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        [JsonProperty(PropertyName = "profielen")]
        internal ObservableCollection<string> ProfielenInternal { get; } = new ObservableCollection<string>();

        /// <summary>
        /// References to the classes this <see cref="Persoon" /> is in
        /// </summary>
        [JsonIgnore]
        public ImmutableList<string> Klassen => KlassenInternal.ToImmutableList();
        

        /// <summary>
        /// References to the profiles of this <see cref="Persoon" />
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<string> Profielen => new ReadOnlyObservableCollection<string>(ProfielenInternal);
        
        /// <summary>
        /// Klassen is a fresh copy of KlassenInternal on every read. E.g. "4A" and "4B" give "4A,
        /// 4B"; no classes give an empty string.
        /// </summary>
        [JsonIgnore]
        public string ComposedKlassen => this.Klassen == null ? string.Empty : string.Join(", ", this.Klassen);

        /// <summary>
        /// A null list gives Leerling. A list containing Mentor gives Mentor. Any other list, an
        /// empty one included, gives Ouder.
        /// </summary>
        [JsonIgnore]
        public Rol GebruikerRol => this.RollenVanGebruiker == null ? Rol.Leerling 
            : this.RollenVanGebruiker.Contains(Rol.Mentor) ? Rol.Mentor : Rol.Ouder;

        /// <summary>
        /// References to the parents of this <see cref="Leerling" />.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<Ouder> Ouders => new ReadOnlyObservableCollection<Ouder>(OudersInternal);
        
        public override string DisplaySubtitle => this.ComposedKlassen;

        public override object Clone() => new Leerling(this);
    }
}
