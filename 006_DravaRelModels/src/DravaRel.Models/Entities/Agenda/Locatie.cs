/*
 * Holds a location with a code, a type and a description, and derives CodeOrOmschrijving for
 * display. The Code and Omschrijving setters also announce that derived value because it reads
 * both fields, while Type does not affect it.
 */
using System;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda {
    public class Locatie : EntityBase {
        [JsonProperty(PropertyName = "code")]
        public string Code {
            get => code;
            internal set {
                if (string.Equals(code, value, StringComparison.Ordinal)) return;
                code = value;
                OnPropertyChanged(nameof(CodeOrOmschrijving));
                OnPropertyChanged(nameof(Code));
            }
        }
        private string code;

        [JsonProperty(PropertyName = "type")]
        public string Type {
            get => type;
            internal set {
                if (string.Equals(type, value, StringComparison.Ordinal)) return;
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        private string type;

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving {
            get => omschrijving;
            internal set {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal)) return;
                omschrijving = value;
                OnPropertyChanged(nameof(CodeOrOmschrijving));
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        private string omschrijving;

        [JsonIgnore]
        public string CodeOrOmschrijving => string.IsNullOrWhiteSpace(Code) ? Omschrijving : Code;

        internal Locatie() { }

        protected Locatie(Locatie source) {
            source.CopyProperties(this);
        }

        public override object Clone() {
            return new Locatie(this);
        }
    }
}
