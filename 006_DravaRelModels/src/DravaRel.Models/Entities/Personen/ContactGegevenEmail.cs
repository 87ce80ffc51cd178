/*
 * Email variant of a contact detail: adds one publicly settable, JSON-mapped address to the shared
 * fields of ContactgegevenBase, with Clone building a copy through the copy constructor and the
 * source's CopyProperties.
 */
using System;
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class ContactGegevenEmail : ContactgegevenBase
    {
        internal ContactGegevenEmail() { }

        internal ContactGegevenEmail(ContactGegevenEmail source)
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _emailadres;
        [JsonProperty(PropertyName = "emailadres")]
        public string Emailadres { get => _emailadres;
            set {
                // The ordinal compare makes a case-only edit still notify.
                if (string.Equals(_emailadres, value, StringComparison.Ordinal)) return;
                _emailadres = value;
                OnPropertyChanged(nameof(Emailadres));
            }
        }

        public override object Clone() => new ContactGegevenEmail(this);
    }
}
