/*
 * An uitnodiging for one persoon, wrapping the full OuderavondDto plus links; entries of
 * OuderavondenUitnodigingenDto.Items have this type.
 */
using System.Collections.Generic;
using Magister.Api.Service.Dto.Common;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondUitnodigingDto
    {
        public int Id { get; set; }
        public int IdPersoon { get; set; }
        /// <summary>
        /// The id of the related inschrijving, kept beside the separate HasInschrijvingen flag.
        /// </summary>
        public int IdInschrijving { get; set; }
        public bool HasInschrijvingen { get; set; }
        public bool IsAfgemeld { get; set; }
        public OuderavondDto Ouderavond { get; set; }
        public List<LinkDto> Links { get; set; }
    }
}
