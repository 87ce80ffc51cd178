/*
 * Describes an agenda item's lesson-hour span as optional begin and end numbers, and each setter
 * also announces the derived IsBlokUur.
 */
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda {
    public class Lesuur : EntityBase {
        [JsonProperty(PropertyName = "begin")]
        public int? Begin {
            get => begin;
            internal set {
                if (Begin == value) return;
                begin = value;
                OnPropertyChanged(nameof(IsBlokUur));
                OnPropertyChanged(nameof(Begin));
            }
        }
        private int? begin;

        [JsonProperty(PropertyName = "einde")]
        public int? Einde {
            get => einde;
            internal set {
                if (Einde == value) return;
                einde = value;
                OnPropertyChanged(nameof(IsBlokUur));
                OnPropertyChanged(nameof(Einde));
            }
        }
        private int? einde;

        /// <summary>
        /// True only when both ends are set and the end is later: 3 and 4 give true, while 3 and 3,
        /// or 4 and 3, give false.
        /// </summary>
        public bool IsBlokUur => Begin != null && Einde != null && Einde > Begin;

        internal Lesuur() { }

        protected Lesuur(Lesuur lesuur) {
            lesuur.CopyProperties(this);
        }

        public override string ToString() {
            // Only inequality is checked, so 3 and 4 prints "3-4" and 4 and 3 prints "4-3". Equal
            // or single values print one number, and no values print an empty string.
            if (Begin != null && Einde != null && (Begin != Einde))
                return string.Join("-", Begin.Value, Einde.Value);
            return Begin != null ? Begin.Value.ToString() : Einde != null ? Einde.Value.ToString() : string.Empty;
        }

        public override object Clone() {
            return new Lesuur(this);
        }
    }
}
