/*
 * Holds one address of a person (street, house number, addition, postcode, place, country and an
 * AdresType) as a JSON-mapped entity whose values can only be set from inside the assembly. Every
 * setter follows one pattern: compare with the stored value, return early when equal, otherwise
 * store it and raise OnPropertyChanged with the property's name, so listeners hear only real
 * changes. Copies are made through Clone, which runs the copy constructor and lets the source's
 * CopyProperties fill the new instance.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class Adresgegevens : EntityBase
    {
        internal Adresgegevens() { }

        /// <summary>
        /// Chains to the parameterless constructor first, then has the source write its property
        /// values into this new object; Clone relies on this to return a separate Adresgegevens
        /// instance.
        /// </summary>
        internal Adresgegevens(Adresgegevens source)
            : this()
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _straat;
        [JsonProperty(PropertyName = "straat")]
        public string Straat { get => _straat;
            internal set {
                // The ordinal comparison means a change only in letter case, such as "a" to "A",
                // still counts as a change and raises a notification; null compared with null
                // counts as equal and returns early.
                if (string.Equals(_straat, value, StringComparison.Ordinal)) return;
                _straat = value;
                OnPropertyChanged(nameof(Straat));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _huisnummer;
        [JsonProperty(PropertyName = "huisnummer")]
        public string Huisnummer { get => _huisnummer;
            internal set {
                if (string.Equals(_huisnummer, value, StringComparison.Ordinal)) return;
                _huisnummer = value;
                OnPropertyChanged(nameof(Huisnummer));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _toevoeging;
        [JsonProperty(PropertyName = "toevoeging")]
        public string Toevoeging { get => _toevoeging;
            internal set {
                if (string.Equals(_toevoeging, value, StringComparison.Ordinal)) return;
                _toevoeging = value;
                OnPropertyChanged(nameof(Toevoeging));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _postcode;
        [JsonProperty(PropertyName = "postcode")]
        public string Postcode { get => _postcode;
            internal set {
                if (string.Equals(_postcode, value, StringComparison.Ordinal)) return;
                _postcode = value;
                OnPropertyChanged(nameof(Postcode));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _plaats;
        [JsonProperty(PropertyName = "plaats")]
        public string Plaats { get => _plaats;
            internal set {
                if (string.Equals(_plaats, value, StringComparison.Ordinal)) return;
                _plaats = value;
                OnPropertyChanged(nameof(Plaats));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _land;
        [JsonProperty(PropertyName = "land")]
        public string Land { get => _land;
            internal set {
                if (string.Equals(_land, value, StringComparison.Ordinal)) return;
                _land = value;
                OnPropertyChanged(nameof(Land));

            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AdresType _type;
        [JsonProperty(PropertyName = "type")]
        public AdresType Type { get => _type;
            internal set
            {
                // AdresType is compared with ==, so assigning the same type again raises no
                // notification.
                if (_type == value) return;
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public override object Clone() => new Adresgegevens(this);
    }
}
