/*
 * Models one time slot with its options. The enrolled option and every status text are derived
 * from Keuzes on each access, so changing an option's Status changes them at once. Keuzes must be
 * set before these derived properties are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    public class Keuzewerktijd : BaseModel
    {
        private KeuzewerktijdKeuze initialKeuze;

        public DateTime Begin { get; set; }

        public DateTime Einde { get; set; }

        public List<KeuzewerktijdKeuze> Keuzes { get; set; }

        public bool MagInschrijven { get; set; }

        [JsonIgnore]
        public int AfspraakId { get; set; }

        [JsonIgnore]
        public bool IsIngeschreven => Keuze != null;

        /// <summary>
        /// Returns the first option with status Ingeschreven or VerplichtIngeschreven, or null when
        /// none matches.
        /// </summary>
        [JsonIgnore]
        public KeuzewerktijdKeuze Keuze => Keuzes.FirstOrDefault(k => k.Status == KeuzewerktijdStatus.Ingeschreven ||
                                                                       k.Status == KeuzewerktijdStatus.VerplichtIngeschreven);

        [JsonIgnore]
        public KeuzewerktijdKeuze InitialKeuze
        {
            get { return initialKeuze; }
            set { initialKeuze = value; }
        }

        /// <summary>
        /// When not enrolled, gives "Inschrijven" or "Gesloten" depending on MagInschrijven. When
        /// enrolled, gives "Verplicht" for a compulsory option and "Ingeschreven" otherwise.
        /// </summary>
        [JsonIgnore]
        public string Omschrijving
        {
            get
            {
                if (!IsIngeschreven)
                    return MagInschrijven ? "Inschrijven" : "Gesloten";

                return Keuze.Status != KeuzewerktijdStatus.VerplichtIngeschreven ? "Ingeschreven" : "Verplicht";
            }
        }

        /// <summary>
        /// Leaving requires MagInschrijven and a non-compulsory enrolled option. A compulsory
        /// option blocks both leaving and KanInschrijven.
        /// </summary>
        [JsonIgnore]
        public bool KanUitschrijven => MagInschrijven && Keuze != null && Keuze.Status != KeuzewerktijdStatus.VerplichtIngeschreven;

        [JsonIgnore]
        public bool KanInschrijven => MagInschrijven && (Keuze == null || (Keuze != null && Keuze.Status != KeuzewerktijdStatus.VerplichtIngeschreven));
    }
}
