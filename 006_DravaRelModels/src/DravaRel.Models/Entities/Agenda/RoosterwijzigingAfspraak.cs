/*
 * Represents a timetable-change Afspraak that needs no verantwoording and sets HideIsNow to true.
 * The public constructor turns any Afspraak into one by copying its properties.
 */
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda {
    public class RoosterwijzigingAfspraak : Afspraak {
        public RoosterwijzigingAfspraak(Afspraak source) : this() {
            source.CopyProperties(this);
        }
        internal RoosterwijzigingAfspraak() { }
        internal RoosterwijzigingAfspraak(RoosterwijzigingAfspraak source) : this() {
            source.CopyProperties(this);
        }

        public override bool NeedsVerantwoording => false;
        public override bool HideIsNow => true;

        public override object Clone() {
            return new RoosterwijzigingAfspraak(this);
        }
    }
}
