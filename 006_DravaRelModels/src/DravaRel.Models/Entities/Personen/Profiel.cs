/*
 * Profile entity with a code and internal self links, both JSON-mapped; setters notify only on
 * real changes, and Clone copies through the protected copy constructor and CopyProperties.
 */
using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class Profiel : EntityBase
    {
        internal Profiel() {}

        protected Profiel(Profiel source)
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;
        [JsonProperty(PropertyName = "code")]
        public string Code { get => _code;
            internal set {
                // string.Equals on two strings compares ordinally and treats null as equal to
                // null, so only a real change of text notifies.
                if (string.Equals(_code, value)) return;
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelfLinks _links;
        [JsonProperty(PropertyName = "links")]
        internal SelfLinks Links { get => _links;
            set {
                if (Equals(_links, value)) return;
                _links = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        public override object Clone() => new Profiel(this);
    }
}
