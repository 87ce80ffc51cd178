/*
 * Staff-member person whose extra field is a code; DisplaySubtitle returns that code, so the code
 * setter notifies both properties. Clone copies through the copy constructor and CopyProperties.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Personen
{
    public class Medewerker : Persoon
    {
        internal Medewerker()  {}

        internal Medewerker(Medewerker source)
        {
            source.CopyProperties(this, true);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;
        [JsonProperty(PropertyName = "code")]
        public string Code { get => _code;
            internal set
            {
                if (string.Equals(_code, value)) return;
                _code = value;
                // DisplaySubtitle has no backing field of its own, so without this notification
                // bound subtitles would keep showing the old code.
                OnPropertyChanged(nameof(DisplaySubtitle));
                OnPropertyChanged(nameof(Code));
            }
        }
        
        public override string DisplaySubtitle => this.Code;
        public override object Clone() => new Medewerker(this);
    }
}
