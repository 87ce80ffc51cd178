/*
 * Phone variant of a contact detail: adds a number and an IsGeheim flag, both publicly settable
 * and JSON-mapped, to the fields inherited from ContactgegevenBase. Both setters skip notification
 * when the value is unchanged, and Clone copies through the copy constructor and CopyProperties.
 */
using System;
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class ContactGegevenTelefoonnummer : ContactgegevenBase
    {
        internal ContactGegevenTelefoonnummer() { }

        internal ContactGegevenTelefoonnummer(ContactGegevenTelefoonnummer source)
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _telefoonnummer;
        [JsonProperty(PropertyName = "telefoonnummer")]
        public string Telefoonnummer { get => _telefoonnummer;
            set {
                if (string.Equals(_telefoonnummer, value, StringComparison.Ordinal)) return;
                _telefoonnummer = value;
                OnPropertyChanged(nameof(Telefoonnummer));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isGeheim;
        [JsonProperty(PropertyName = "isGeheim")]
        public bool IsGeheim { get => _isGeheim;
            set {
                // A repeat assignment of the flag, for example true over true, returns before
                // OnPropertyChanged, so listeners see only real toggles.
                if (_isGeheim == value) return;
                _isGeheim = value;
                OnPropertyChanged(nameof(IsGeheim));
            }
        }

        public override object Clone() => new ContactGegevenTelefoonnummer(this);
    }
}
