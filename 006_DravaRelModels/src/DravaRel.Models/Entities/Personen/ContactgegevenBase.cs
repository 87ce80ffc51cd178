/*
 * Shared base for the email and phone contact details: carries the type, a label, a kind string
 * and a flag for the user's own contact detail, all mapped to JSON names and set only from inside
 * the assembly. Each setter stores the value and raises OnPropertyChanged only when it differs
 * from the current one, ordinally for strings. The class is abstract with a protected constructor,
 * so only subclasses such as ContactGegevenEmail and ContactGegevenTelefoonnummer are
 * instantiated, and each of them supplies its own Clone.
 */
using System;
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public abstract class ContactgegevenBase : EntityBase
    {
        protected ContactgegevenBase() { }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ContactgegevenType _type;
        [JsonProperty(PropertyName = "type")]
        public ContactgegevenType Type { get => _type;
            internal set
            {
                if (_type == value) return;
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _label;
        [JsonProperty(PropertyName = "label")]
        public string Label { get => _label;
            internal set {
                // Null against null or identical text returns early; the ordinal compare treats a
                // difference in case as a change.
                if (string.Equals(_label, value, StringComparison.Ordinal)) return;
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _soort;
        [JsonProperty(PropertyName = "soort")]
        public string Soort { get => _soort;
            internal set {
                if (string.Equals(_soort, value, StringComparison.Ordinal)) return;
                _soort = value;
                OnPropertyChanged(nameof(Soort));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isGebruikerContactGegeven;
        [JsonProperty(PropertyName = "isGebruikerContactGegeven")]
        public bool IsGebruikerContactGegeven
        {
            get => _isGebruikerContactGegeven;
            internal set
            {
                if (_isGebruikerContactGegeven == value) return;
                _isGebruikerContactGegeven = value;
                OnPropertyChanged(nameof(IsGebruikerContactGegeven));
            }
        }
    }
}
