/*
 * Holds one participant entry of an agenda item as a flat, JSON-mapped snapshot of a person:
 * initials, given and family name parts, a description, a participant type and, for staff, a code.
 * Each setter ignores a value equal to the current one and otherwise stores it and raises a change
 * notification, so listeners only hear about real changes. Instances are built empty, from a
 * Persoon, or as a copy through Clone.
 */
using Newtonsoft.Json;
using System;
using DravaRel.Models.Entities.Personen;

namespace DravaRel.Models.Entities.Agenda {
    public class Deelname : EntityBase {
        [JsonProperty(PropertyName = "code")]
        public string Code {
            get => code;
            internal set {
                // Ordinal comparison, so a change in letter case alone counts as a new value and
                // raises the notification.
                if (string.Equals(code, value, StringComparison.Ordinal)) return;
                code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        private string code;

        [JsonProperty(PropertyName = "type")]
        public DeelnameType Type {
            get => type;
            internal set {
                if (type == value) return;
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        private DeelnameType type;

        [JsonProperty(PropertyName = "voorletters")]
        public string Voorletters {
            get => voorletters;
            internal set {
                if (string.Equals(voorletters, value, StringComparison.Ordinal)) return;
                voorletters = value;
                OnPropertyChanged(nameof(Voorletters));
            }
        }
        private string voorletters;

        [JsonProperty(PropertyName = "Roepnaam")]
        public string Roepnaam {
            get => roepnaam;
            internal set {
                if (string.Equals(roepnaam, value, StringComparison.Ordinal)) return;
                roepnaam = value;
                OnPropertyChanged(nameof(Roepnaam));
            }
        }
        private string roepnaam;

        [JsonProperty(PropertyName = "Tussenvoegsel")]
        public string Tussenvoegsel {
            get => tussenvoegsel;
            internal set {
                if (string.Equals(tussenvoegsel, value, StringComparison.Ordinal)) return;
                tussenvoegsel = value;
                OnPropertyChanged(nameof(Tussenvoegsel));
            }
        }
        private string tussenvoegsel;

        [JsonProperty(PropertyName = "achternaam")]
        public string Achternaam {
            get => achternaam;
            internal set {
                if (string.Equals(achternaam, value, StringComparison.Ordinal)) return;
                achternaam = value;
                OnPropertyChanged(nameof(Achternaam));
            }
        }
        private string achternaam;

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving {
            get => omschrijving;
            internal set {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal)) return;
                omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        private string omschrijving;

        internal Deelname() { }

        /// <summary>
        /// Copies Id and the name fields from the person, and a null source throws at the first
        /// member access. Code is only taken when the person is a Medewerker; for anyone else the
        /// as-cast yields null.
        /// </summary>
        internal Deelname(Persoon source) {
            Id = source.Id;
            Type = PersoonToDeelnameType(source);
            Voorletters = source.Voorletters;
            Roepnaam = source.Roepnaam;
            Tussenvoegsel = source.Tussenvoegsel;
            Achternaam = source.Achternaam;
            Code = (source as Medewerker)?.Code;
        }

        /// <summary>
        /// Copy constructor used by Clone, which fills the new instance through CopyProperties
        /// rather than field by field.
        /// </summary>
        protected Deelname(Deelname source) {
            source.CopyProperties(this);
        }

        public override object Clone() {
            return new Deelname(this);
        }
        
        /// <summary>
        /// Maps the person's runtime type by pattern match, checking Medewerker before Leerling. A
        /// LeerlingDeelnemer derives from Leerling, so it maps to Leerling, and any other Persoon,
        /// or null, falls through to Onbekend.
        /// </summary>
        private static DeelnameType PersoonToDeelnameType(Persoon p) {
            switch (p) {
                case Medewerker _:
                    return DeelnameType.Medewerker;
                case Leerling _:
                    return DeelnameType.Leerling;
                default:
                    return DeelnameType.Onbekend;
            }
        }
    }
}
