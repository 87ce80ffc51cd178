/*
 * JSON shape of a registration, holding its period, profiles, group and study. The file also has a
 * helper that picks, from a list of registrations, the one in force on a given date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AanmeldingDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Begin")]
        public DateTime Begin { get; set; }

        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }

        [JsonProperty("Lesperiode")]
        public LesPeriodeDto LesPeriode { get; set; }

        [JsonProperty("Profielen")]
        public List<ProfielDto> Profielen { get; set; }

        [JsonProperty("IsHoofdAanmelding")]
        public bool IsHoofdAanmelding { get; set; }

        [JsonProperty("Groep")]
        public GroepDto Groep { get; set; }

        [JsonProperty("Studie")]
        public StudieDto Studie { get; set; }
    }

    public static class AanmeldingDtoExt
    {
        /// <summary>
        /// Sorts by Begin, newest first. It then takes the first IsHoofdAanmelding entry whose
        /// local Begin and Einde dates enclose peilDatum's local date, with both ends inclusive. If
        /// none matches, it falls back to the newest Begin of any kind, main or not, in range or
        /// not, and returns null for an empty list. E.g. a peilDatum after every registration has
        /// ended still returns the latest one.
        /// </summary>
        public static AanmeldingDto ActieveOrDefault(this List<AanmeldingDto> aanmeldingen, DateTime peilDatum)
        {
            var aanmelding = aanmeldingen
              .OrderByDescending(a => (a.Begin))
              .FirstOrDefault(a => a.IsHoofdAanmelding && ((a.Begin.ToLocalTime().Date <= peilDatum.ToLocalTime().Date) && (a.Einde.ToLocalTime().Date >= peilDatum.ToLocalTime().Date)));

            if (aanmelding == null)
            {
                aanmelding = aanmeldingen
                  .OrderByDescending(a => (a.Begin))
                  .FirstOrDefault();
            }

            return aanmelding;
        }
    }
}
