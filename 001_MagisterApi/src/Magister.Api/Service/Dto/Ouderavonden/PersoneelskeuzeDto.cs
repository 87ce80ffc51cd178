/*
 * One personeelkeuze within an inschrijving, linked by IdOuderavondInschrijving, with the
 * PersoneelslidDto, vak and leerling it concerns.
 */
using System;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class PersoneelkeuzeDto
    {
        public int Id { get; set; }
        public int IdOuderavondInschrijving { get; set; }
        public PersoneelslidDto Personeelslid { get; set; }
        public string VakOmschrijving { get; set; }
        public int IdPersoonLeerling { get; set; }
        public bool DubbeleDuur { get; set; }
        /// <summary>
        /// BeginTijd and EindTijd are nullable, so a keuze can exist without any times set.
        /// </summary>
        public DateTime? BeginTijd { get; set; }
        public DateTime? EindTijd { get; set; }
        public string Ruimte { get; set; }
        public bool IsPersoneelslidVolgeboekt { get; set; }
    }
}
