/*
 * Marks an Afspraak as a personal appointment that never counts as accounted for and never asks
 * for accounting. It can be built from any Afspraak by copying its properties.
 */
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda {
    public class PersoonAfspraak : Afspraak {
        internal PersoonAfspraak() { }
        internal PersoonAfspraak(PersoonAfspraak source) : this() {
            source.CopyProperties(this);
        }
        internal PersoonAfspraak(Afspraak source) : this() {
            source.CopyProperties(this);
        }

        public override bool IsVerantwoord => false;

        public override bool NeedsVerantwoording => false;

        public override object Clone() {
            return new PersoonAfspraak(this);
        }
    }
}
