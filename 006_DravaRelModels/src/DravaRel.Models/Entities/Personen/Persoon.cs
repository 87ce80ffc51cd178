/*
 * Abstract base for every kind of person: holds name parts, contact and birth data, an optional
 * photo, links, and internal observable collections for contact details, addresses and today's
 * appointments, exposed outward only through read-only wrappers. Several values are derived rather
 * than stored (Afkorting, ComposedName, IsJarig, NextBirthday, AgeAtNextBirthday, HasFoto), so
 * each setter that feeds one raises OnPropertyChanged for those derived names before its own.
 * Birthday values are computed against AppDateTime through GetNextBirthday, and each subclass must
 * supply DisplaySubtitle.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    [DebuggerDisplay("{" + nameof(ComposedName) + "}")]
    public abstract class Persoon : EntityBase
    {
        /// <summary>
        /// Protected so only subclasses are created; the field initializers give every instance an
        /// empty PersoonLinks and three empty collections before any data is assigned.
        /// </summary>
        protected Persoon() { }

        #region Private properties
        /// <summary>
        /// Reference to the links of the person (only available after an API request)
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PersoonLinks _links = new PersoonLinks();

        /// <summary>
        /// Interne collectie voor ContactGegevens. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        internal ObservableCollection<ContactgegevenBase> ContactgegevensInternal { get; } = new ObservableCollection<ContactgegevenBase>();

        /// <summary>
        /// Interne collectie voor Adresgegevens. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        internal ObservableCollection<Adresgegevens> AdresgegevensInternal { get; } = new ObservableCollection<Adresgegevens>();

        /// <summary>
        /// Interne collectie voor AfsprakenVandaag. Is een API collectie en wordt nooit naar de API doorgestuurd
        /// </summary>
        [ExternalData]
        [JsonProperty(PropertyName = "afsprakenVandaag")]
        internal ObservableCollection<Afspraak> AfsprakenVandaagInternal { get; } = new ObservableCollection<Afspraak>();
        #endregion

        #region Public properties
        /// <summary>
        /// Subtitle text shown alongside the name; Medewerker returns its Code, Ouder its
        /// VerzorgerType and Leerling its joined class list.
        /// </summary>
        public abstract string DisplaySubtitle { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _voorletters;
        [JsonProperty(PropertyName = "voorletters")]
        public string Voorletters { get => _voorletters;
            internal set {
                if (string.Equals(_voorletters, value, StringComparison.Ordinal)) return;
                _voorletters = value;
                // Afkorting and ComposedName both read Voorletters when no Roepnaam is set, so
                // they are announced as changed too.
                OnPropertyChanged(nameof(Afkorting));
                OnPropertyChanged(nameof(ComposedName));
                OnPropertyChanged(nameof(Voorletters));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _roepnaam;
        [JsonProperty(PropertyName = "Roepnaam")]
        public string Roepnaam { get => _roepnaam;
            internal set {
                if (string.Equals(_roepnaam, value, StringComparison.Ordinal)) return;
                _roepnaam = value;
                OnPropertyChanged(nameof(Afkorting));
                OnPropertyChanged(nameof(ComposedName));
                OnPropertyChanged(nameof(Roepnaam));
            }
        }

        /// <summary>
        /// Takes the first character of Roepnaam, or of Voorletters when Roepnaam is blank, then
        /// appends the first character of Achternaam if that is not blank; for example an empty
        /// Roepnaam, Voorletters "J.K." and Achternaam "Bos" give "JB", and all three empty give an
        /// empty string.
        /// </summary>
        [JsonIgnore]
        public string Afkorting => (string.IsNullOrWhiteSpace(this.Roepnaam) ? (string.IsNullOrEmpty(this.Voorletters) ? string.Empty : this.Voorletters.First().ToString()) : this.Roepnaam.First().ToString()) + (string.IsNullOrWhiteSpace(this.Achternaam) ? string.Empty : this.Achternaam.First().ToString());

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _tussenvoegsel;
        [JsonProperty(PropertyName = "Tussenvoegsel")]
        public string Tussenvoegsel { get => _tussenvoegsel;
            internal set {
                if (string.Equals(_tussenvoegsel, value, StringComparison.Ordinal)) return;
                _tussenvoegsel = value;
                // Tussenvoegsel appears only in ComposedName, so Afkorting is not notified here.
                OnPropertyChanged(nameof(ComposedName));
                OnPropertyChanged(nameof(Tussenvoegsel));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _achternaam;
        [JsonProperty(PropertyName = "achternaam")]
        public string Achternaam { get => _achternaam;
            internal set {
                if (string.Equals(_achternaam, value, StringComparison.Ordinal)) return;
                _achternaam = value;
                OnPropertyChanged(nameof(Afkorting));
                OnPropertyChanged(nameof(ComposedName));
                OnPropertyChanged(nameof(Achternaam));
            }
        }

        /// <summary>
        /// References to the contact information of this <see cref="Persoon" />.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<ContactgegevenBase> Contactgegevens => new ReadOnlyObservableCollection<ContactgegevenBase>(ContactgegevensInternal);

        /// <summary>
        /// References to the addresses of this <see cref="Persoon" />.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<Adresgegevens> Adresgegevens => new ReadOnlyObservableCollection<Adresgegevens>(AdresgegevensInternal);

        /// <summary>
        /// References to today's appointments of this <see cref="Persoon" />.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<Afspraak> AfsprakenVandaag => new ReadOnlyObservableCollection<Afspraak>(AfsprakenVandaagInternal);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mailAdres;
        /// <summary>
        /// Maps to the JSON name "emailadres", the same name ContactGegevenEmail uses, but this is
        /// a single value held on the person itself.
        /// </summary>
        [JsonProperty(PropertyName = "emailadres")]
        public string MailAdres { get => _mailAdres;
            internal set {
                if (string.Equals(_mailAdres, value, StringComparison.Ordinal)) return;
                _mailAdres = value;
                OnPropertyChanged(nameof(MailAdres));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _telefoonnummer;
        [JsonProperty(PropertyName = "telefoonnummer")]
        public string Telefoonnummer { get => _telefoonnummer;
            internal set {
                if (string.Equals(_telefoonnummer, value, StringComparison.Ordinal)) return;
                _telefoonnummer = value;
                OnPropertyChanged(nameof(Telefoonnummer));
            }
        }

        /// <summary>
        /// Joins the first name (Roepnaam, or Voorletters when Roepnaam is empty), tussenvoegsel
        /// and surname with spaces; string.Join writes null as empty, so a missing tussenvoegsel
        /// leaves a double space that Replace collapses, for example "X", null, "Y" becoming "X  Y"
        /// and then "X Y".
        /// </summary>
        public string ComposedName => string.Join(" ", new[] { string.IsNullOrEmpty(Roepnaam) ? Voorletters : Roepnaam, Tussenvoegsel, Achternaam }).Replace("  ", " ");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _geslacht;
        [JsonProperty(PropertyName = "geslacht")]
        public string Geslacht { get => _geslacht;
            internal set {
                if (string.Equals(_geslacht, value, StringComparison.Ordinal)) return;
                _geslacht = value;
                OnPropertyChanged(nameof(Geslacht));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _foto;
        [ExternalData]
        [JsonIgnore]
        public byte[] Foto { get => _foto;
            internal set {
                // Equals on two arrays compares references, so assigning a different array with
                // the same bytes still counts as a change and notifies HasFoto and Foto.
                if (Equals(Foto, value)) return;
                _foto = value;
                OnPropertyChanged(nameof(HasFoto));
                OnPropertyChanged(nameof(Foto));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _stamNummer;
        [JsonProperty(PropertyName = "stamnummer")]
        public string StamNummer { get => _stamNummer;
            internal set {
                if (string.Equals(_stamNummer, value, StringComparison.Ordinal)) return;
                _stamNummer = value;
                OnPropertyChanged(nameof(StamNummer));
            }
        }

 
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _geboorteDatum;
        [JsonProperty(PropertyName = "geboortedatum")]
        public DateTime? GeboorteDatum { get => _geboorteDatum;
            internal set {
                // Lifted nullable comparison: null against null returns early, while null against
                // a date counts as a change.
                if (GeboorteDatum == value) return;
                _geboorteDatum = value;
                // IsJarig, NextBirthday and AgeAtNextBirthday are all computed from the birth
                // date, so each is announced before GeboorteDatum itself.
                OnPropertyChanged(nameof(IsJarig));
                OnPropertyChanged(nameof(NextBirthday));
                OnPropertyChanged(nameof(AgeAtNextBirthday));
                OnPropertyChanged(nameof(GeboorteDatum));
            }
        }

        /// <summary>
        /// True only when month and day match today's date from AppDateTime, ignoring the year;
        /// with no birth date the lifted comparisons yield false.
        /// </summary>
        [JsonIgnore]
        public bool IsJarig => GeboorteDatum?.Month == AppDateTime.Today.Month &&
                               GeboorteDatum?.Day == AppDateTime.Today.Day;

        /// <summary>
        /// Recomputed on every read from AppDateTime.Now, so a later read can return a later
        /// birthday even though the birth date is unchanged.
        /// </summary>
        [JsonIgnore]
        public DateTime? NextBirthday => GetNextBirthday(AppDateTime.Now);

        /// <summary>
        /// Year of the next birthday minus the birth year, so a birth year B with the next birthday
        /// in year B+15 gives 15; null when no birth date is set.
        /// </summary>
        [JsonIgnore]
        public int? AgeAtNextBirthday => NextBirthday?.Year - GeboorteDatum?.Year;

        /// <summary>
        /// Depends only on Foto being non-null, so an empty array still counts as having a photo.
        /// </summary>
        [JsonIgnore]
        public bool HasFoto => Foto != null;

        /// <summary>
        /// References to the links of this <see cref="Persoon" />. This is API only 
        /// </summary>
        [JsonProperty(PropertyName = "links")]
        public PersoonLinks Links { get => _links;
            internal set {
                if (Equals(_links, value)) return;
                _links = value;
                OnPropertyChanged(nameof(Links));
            }
        }
        #endregion

        /// <summary>
        /// Returns null without a birth date, otherwise the birthday in now's year, or in the
        /// following year once now has reached that day's EndOfDay value; taking now as a parameter
        /// lets callers evaluate any moment, with NextBirthday passing AppDateTime.Now.
        /// </summary>
        public DateTime? GetNextBirthday(DateTime now)
        {
            if(GeboorteDatum == null) return null;

            var nextBirthday = GeboorteDatum.Value;
            // Moves the birth date into now's year while keeping month and day; AddYears turns 29
            // February into 28 February when the target year is not a leap year.
            nextBirthday = nextBirthday.AddYears(now.Year - nextBirthday.Year);
            // Example: a birthday in March with now in June of year Y is first moved to March of
            // Y; now lies past it, so it advances to March of Y+1, whereas now in January of Y
            // keeps March of Y.
            if (now >= nextBirthday.EndOfDay())
            {
                nextBirthday = nextBirthday.AddYears(1);
            }

            return nextBirthday;
        }

    }
}
