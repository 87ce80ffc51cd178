/*
 * One entry of OuderavondInschrijvingDto.DagdeelVoorkeuren, holding plain ints, a description and
 * DateTime moments with no checks or logic.
 */
using System;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class DagdeelVoorkeurenDto
    {
        public int Id { get; set; }
        public int Beschikbaarheid { get; set; }
        public int GlobaleTijdwens { get; set; }
        /// <summary>
        /// Points by id to a dagdeel, while Id above identifies this voorkeur entry itself.
        /// </summary>
        public int IdOuderavondDagdeel { get; set; }
        public string Omschrijving { get; set; }
        public DateTime Beginmoment { get; set; }
        public DateTime Eindmoment { get; set; }
        public DateTime Vroegmoment { get; set; }
        public DateTime Laatmoment { get; set; }
    }
}
