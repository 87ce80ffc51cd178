/*
 * Describes one ouderavond, nesting a list of DagDelenDto and one OuderavondConfiguratieDto;
 * OuderavondUitnodigingDto holds it in its Ouderavond property.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Service.Dto.Common;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondDto
    {
        public int Id { get; set; }
        public string Titel { get; set; }
        public DateTime EindeInschrijven { get; set; }
        public List<DagDelenDto> DagDelen { get; set; }
        public OuderavondConfiguratieDto OuderavondConfiguratie { get; set; }
    }
}
