/*
 * An inschrijving for one ouderavond and persoon, carrying lists of dagdeel voorkeuren and
 * personeelkeuzes; each PersoneelkeuzeDto refers back to it through IdOuderavondInschrijving.
 */
using System.Collections.Generic;
using Magister.Api.Enum;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondInschrijvingDto
    {
        public int Id { get; set; }
        public int IdOuderavond { get; set; }
        public int IdPersoon { get; set; }
        public bool IsGeroosterd { get; set; }
        public string LocatieOmschrijving { get; set; }
        public string LocatieAdres { get; set; }
        public List<DagdeelVoorkeurenDto> DagdeelVoorkeuren { get; set; }
        public List<PersoneelkeuzeDto> Personeelkeuzes { get; set; }
    }
}
