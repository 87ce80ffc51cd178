/*
 * Parent person with a salutation (Aanhef), a caretaker type string and a sequence number, all
 * JSON-mapped. DisplaySubtitle returns the caretaker type, so that setter also raises a
 * DisplaySubtitle notification. VerzorgerType and Volgnummer have public setters while Aanhef is
 * settable only inside the assembly; Clone copies via the copy constructor and CopyProperties.
 */
using System;
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class Ouder : Persoon
    {
        internal Ouder() {}

        internal Ouder(Ouder source)
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Aanhef _aanhef;
        [JsonProperty(PropertyName = "aanhef")]
        public Aanhef Aanhef { get => _aanhef;
            internal set
            {
                // Uses the static object.Equals, which treats two nulls as equal and otherwise
                // defers to the type's own Equals, so re-assigning an equal salutation raises
                // nothing.
                if (Equals(_aanhef, value)) return;
                _aanhef = value;
                OnPropertyChanged(nameof(Aanhef));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _verzorgerType;
        [JsonProperty(PropertyName = "verzorgerType")]
        public string VerzorgerType { get => _verzorgerType;
            set {
                if (string.Equals(_verzorgerType, value, StringComparison.Ordinal)) return;
                _verzorgerType = value;
                OnPropertyChanged(nameof(DisplaySubtitle));
                OnPropertyChanged(nameof(VerzorgerType));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _volgnummer;
        [JsonProperty(PropertyName = "volgnummer")]
        public int Volgnummer { get => _volgnummer;
            set {
                if (_volgnummer == value) return;
                _volgnummer = value;
                OnPropertyChanged(nameof(Volgnummer));
            }
        }

        public override string DisplaySubtitle => this.VerzorgerType;
        public override object Clone() => new Ouder(this);
    }
}
