/*
 * Presents a terugkom-maatregel as an Afspraak. It can be built from a Terugkommaatregel and takes
 * its descriptions from the attached Maatregel instead of storing its own.
 */
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Diagnostics;

namespace DravaRel.Models.Entities.Agenda
{
    public class TerugkommaatregelAfspraak : Afspraak
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Maatregel bpl;

        #region Constructors
        internal TerugkommaatregelAfspraak()
        {

        }

        internal TerugkommaatregelAfspraak(TerugkommaatregelAfspraak source)
        {
            source.CopyProperties(this, true);
        }

        /// <summary>
        /// Copies Id, Begin, Einde and Maatregel, marks the result as an ordinary
        /// AfspraakType.Afspraak and gives it an empty Lesuur.
        /// </summary>
        internal TerugkommaatregelAfspraak(Terugkommaatregel source)
        {
            Id = source.Id;
            Begin = source.Begin;
            Einde = source.Einde;
            Maatregel = source.Maatregel;
            Type = AfspraakType.Afspraak;
            Lesuur = new Lesuur();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Both descriptions are null while no Maatregel is set.
        /// </summary>
        public override string Omschrijving => Maatregel?.Omschrijving;

        public override string KorteOmschrijving => Maatregel?.Omschrijving;

        [JsonProperty("Maatregel")]
        public Maatregel Maatregel
        {
            get => bpl;
            internal set
            {
                if (Equals(bpl, value))
                    return;

                bpl = value;
                // Omschrijving and KorteOmschrijving are derived from Maatregel, so they are
                // notified along with it.
                OnPropertyChanged(nameof(Omschrijving));
                OnPropertyChanged(nameof(KorteOmschrijving));
                OnPropertyChanged(nameof(Maatregel));
            }
        }
        #endregion

        public override object Clone() => new TerugkommaatregelAfspraak(this);
    }
}
